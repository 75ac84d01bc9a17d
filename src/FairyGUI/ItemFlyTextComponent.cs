/*
 * Shows a floating text item. ConstructFromXML finds the text field, type loader, type controller
 * and the Fly_Action transition by child name. SetText then positions the item, picks the
 * controller page from the type, sets the text and plays the transition. When the transition
 * finishes, the item removes itself from its parent before calling the caller's callback, so every
 * SetText call ends with the item detached.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using FairyGUI;
using XLua;

namespace FairyGUI
{
    [Hotfix(HotfixFlag.Stateless)]
    [LuaCallCSharp(GenFlag.No)]
    public class ItemFlyTextComponent : GComponent
    {
        private GTextField              m_FlyText;
        private GLoader                 m_LodaderImageType;
        private Transform               _owner;
        private Controller              m_ctr_Type;
        private Transition              m_Tran_FlyText;
        
        public GTextField FlyText
        {
            get
            {
                return m_FlyText;
            }

            set
            {
                m_FlyText = value;
            }
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_FlyText = this.GetChild("Text_FlyTxt").asTextField;
            m_LodaderImageType = this.GetChild("Image_Type").asLoader;
            m_ctr_Type = GetController("ctr_Type");
            m_Tran_FlyText = GetTransition("Fly_Action");
        }

        public void SetText(string strText,Vector3 position,FlyTextType eType = FlyTextType.Normal,PlayCompleteCallback onComplete = null)
        {
            // A zero vector means keep the current position, so this method cannot place the item
            // exactly at the origin.
            if(position != Vector3.zero)
            {
                this.position = position;
            }

            // Normal always selects page 0, and any other type selects the page whose index equals
            // its integer value.
            if(eType != FlyTextType.Normal)
            {
                m_ctr_Type.selectedIndex = (int)eType;
            }
            else
            {
                m_ctr_Type.selectedIndex = 0;
            }
            
            if(m_FlyText != null)
            {
                m_FlyText.text = strText;
            }
            

            // Removal runs before onComplete, so the callback sees the item already detached from
            // its parent.
            PlayCompleteCallback callback = delegate ()
            {
                this.RemoveFromParent();
                if (onComplete != null)
                {
                    onComplete();
                }
            };
            m_Tran_FlyText.Play(callback);
        }

        public void Cancel()
        {
        }

    }
}

/*
 * Loading screen that exposes its status, speed, app version and resource version text fields and
 * a progress bar as properties. ConstructFromXML binds these children by name and resets the bar
 * to a value of 0 in a 0–100 range. Every property and SetTabBarValue reads or writes the bound
 * children directly, so they all assume construction has already run.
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
    public class LoadingComponent : GComponent
    {
        private GTextField m_statusText;

        private GTextField m_Speed_text;

        private GTextField m_AppVersion;

        private GTextField m_ResVersion;

        private GProgressBar m_ProBar;

        private SpriteRenderer m_ImageBg;

        private GLoader m_LodaderImageBg;

        public GTextField Status
        {
            get
            {
                return m_statusText;
            }

            set
            {
                m_statusText = value;
            }
        }

        /// <summary>
        /// Reads and writes the bound field directly, so if Status has been set to null, both
        /// accessors throw a NullReferenceException.
        /// </summary>
        public string StatusText
        {
            get
            {
                return m_statusText.text;
            }
            set
            {
                m_statusText.text = value;
            }
        }

        public string SpeedText
        {
            get
            {
                return m_Speed_text.text;
            }
            set
            {
                m_Speed_text.text = value;
            }
        }

        public string AppVersionText
        {
            get
            {
                return m_AppVersion.text;
            }
            set
            {
                m_AppVersion.text = value;
            }
        }

        public string ResVersionText
        {
            get
            {
                return m_ResVersion.text;
            }
            set
            {
                m_ResVersion.text = value;
            }
        }

        public GProgressBar ProBar
        {
            get
            {
                return m_ProBar;
            }

            set
            {
                m_ProBar = value;
            }
        }

        /// <summary>
        /// These pass straight through to the bar, so with the defaults from ConstructFromXML a
        /// value of 25 shows a quarter-filled bar.
        /// </summary>
        public double ProBarValue
        {
            get
            {
                return m_ProBar.value;
            }

            set
            {
                m_ProBar.value = value;
            }
        }

        public double ProBarMin
        {
            get
            {
                return m_ProBar.min;
            }

            set
            {
                m_ProBar.min = value;
            }
        }

        public double ProBarMax
        {
            get
            {
                return m_ProBar.max;
            }

            set
            {
                m_ProBar.max = value;
            }
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_statusText = GetChild("Text_Status").asTextField;
            m_Speed_text = GetChild("Text_Speed").asTextField;
            m_ProBar = GetChild("pro_Loding").asProgress;
            // The bar stays hidden while its range and value are reset and is shown again at the
            // end of this method.
            m_ProBar.visible = false;
            m_AppVersion = GetChild("Text_AppVersion").asTextField;
            m_ResVersion = GetChild("Text_ResVersion").asTextField;
            // Value is written before min and max, so the bar ends at 0 within a 0–100 range.
            m_ProBar.value = 0;
            m_ProBar.min = 0;
            m_ProBar.max = 100;
            m_ProBar.visible = true;
        }

    protected override void OnEnable()
    {
       
    }

    protected override void OnDisable()
    {
      
    }

    /// <summary>
    /// The int goes into the bar's value unchanged, so in the default 0–100 range passing 40 shows
    /// 40 percent. Unlike the ProBar properties, this does nothing when the bar is null.
    /// </summary>
    public  void SetTabBarValue(int nSpeed)
    {
        
        if (m_ProBar != null)
        {
            this.m_ProBar.value = nSpeed;
        }
    }

}
}

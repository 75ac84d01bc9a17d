/*
 * Progress bar whose fill image draws through a wave shader. ConstructFromXML gives the bar image
 * a new material and copies the texture's UV rectangle into the shader. SetShaderParam turns the
 * bar value into a fill height within that rectangle. It runs after construction, after SetValue
 * and from OnUpdate, so changes made through the base value property also reach the shader.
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
    public class ProBarHPComponent : GProgressBar
    {
        private GImage m_ImageBar;

        /// <summary>
        /// Holds the last value pushed to the shader. Because it starts at 0, a bar whose value is
        /// still 0 pushes nothing until the value moves.
        /// </summary>
        private double m_fValueLast = 0;

        private Rect m_rxtUV = new Rect(0,0,0,0);
        
        public GImage ImageBar
        {
            get
            {
                return m_ImageBar;
            }

            set
            {
                m_ImageBar = value;
            }
        }

        /// <summary>
        /// Pushes shader values only when the value has moved more than 0.001 from the last pushed
        /// value, up or down.
        /// </summary>
        private void SetShaderParam()
        {
            if (m_ImageBar.material.shader != null && System.Math.Abs(value - m_fValueLast) > 0.001)
            {
                // The value is treated as a share of 100, whatever min and max are. For example,
                // value 50 with a uvRect y of 0.25 and height of 0.5 gives a percent of 0.5 and a
                // _WaveHeight of 0.5.
                float percent = (float)(value / 100);
                m_fValueLast = value;

                float nValue = m_rxtUV.y + m_rxtUV.height * percent;
                m_ImageBar.material.SetFloat("_WaveHeight", nValue);
                
                m_ImageBar.material.SetFloat("_FillValue", (float)value);
                
                
            }
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_ImageBar = this.GetChild("bar").asImage;
            m_ImageBar.material = new Material(ShaderConfig.GetShader(ShaderConfig.imageWaveShader)); 
            // Without a shader, the UV parameters are skipped and m_rxtUV keeps its initial empty
            // rectangle.
            if (m_ImageBar.material.shader !=null)
            {
                m_rxtUV = m_ImageBar.texture.uvRect;
            
                m_ImageBar.material.SetFloat("_UVPosX", m_rxtUV.x);
                m_ImageBar.material.SetFloat("_UVWidth", m_rxtUV.width);

                m_ImageBar.material.SetFloat("_UVPosY", m_rxtUV.y);
                m_ImageBar.material.SetFloat("_UVHeight", m_rxtUV.height);

                SetShaderParam();
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            SetShaderParam();
        }

        public void SetValue(float val)
        {
            this.value = val;
            SetShaderParam();
        }
    }
}

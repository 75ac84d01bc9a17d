// Stands in for FairyGUI's GTextField, GLoader, GImage, GButton and GProgressBar as object holders.
// Leaves out: GTextInput, text layout, fonts and UBB, loading and drawing of loader and image content (a loader
// keeps nothing, an image its material and texture), button modes, selection, sounds and groups, the progress
// bar's title and bar drawing and its value tweens.
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    public class GTextField : GObject
    {
        private string _text = string.Empty;

        public override string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        internal override void SetupFromXML(XML xml)
        {
            base.SetupFromXML(xml);
            text = xml.GetAttribute("text", string.Empty);
        }
    }

    public class GLoader : GObject
    {
    }

    public class GImage : GObject
    {
        public Material material { get; set; }

        /// <summary>
        /// The image's texture; with no art its uvRect covers the whole texture (0, 0, 1, 1).
        /// </summary>
        public NTexture texture { get; set; } = new NTexture(null);
    }

    /// <summary>
    /// A component whose "title" child shows its title.
    /// </summary>
    public class GButton : GComponent
    {
        private string _title = string.Empty;

        public string title
        {
            get => _title;
            set
            {
                _title = value ?? string.Empty;
                if (GetChild("title") is GObject titleObject)
                {
                    titleObject.text = _title;
                }
            }
        }

        internal override void SetupFromXML(XML xml)
        {
            base.SetupFromXML(xml);
            XML button = xml.GetNode("Button");
            if (button != null)
            {
                title = button.GetAttribute("title", _title);
            }
        }
    }

    /// <summary>
    /// value, min and max as plain numbers (no clamping); an element's ProgressBar node sets value and max.
    /// </summary>
    public class GProgressBar : GComponent
    {
        public double min { get; set; }

        public double max { get; set; } = 100;

        public double value { get; set; } = 50;

        internal override void SetupFromXML(XML xml)
        {
            base.SetupFromXML(xml);
            XML bar = xml.GetNode("ProgressBar");
            if (bar != null)
            {
                max = bar.GetAttributeFloat("max", 100);
                value = bar.GetAttributeFloat("value", 50);
            }
        }
    }
}

// Stands in for FairyGUI.Utils.XML, the node of a package's XML description that ConstructFromXML receives.
// Leaves out: FairyGUI's own parser, parsing from a string, text content, XMLList, XMLIterator, attribute
// editing and writing back (this wraps System.Xml.Linq and only reads files).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace FairyGUI.Utils
{
    public class XML
    {
        private readonly XElement _element;

        private XML(XElement element)
        {
            _element = element;
        }

        public string name => _element.Name.LocalName;

        internal static XML Load(string path) => new XML(XElement.Load(path));

        public string GetAttribute(string attrName, string defValue = null) => _element.Attribute(attrName)?.Value ?? defValue;

        public int GetAttributeInt(string attrName, int defValue = 0) =>
            int.TryParse(GetAttribute(attrName), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defValue;

        public float GetAttributeFloat(string attrName, float defValue = 0) =>
            float.TryParse(GetAttribute(attrName), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defValue;

        public bool GetAttributeBool(string attrName, bool defValue = false) =>
            GetAttribute(attrName) is string v ? v == "true" : defValue;

        /// <summary>
        /// The comma separated values of an attribute such as xy="10,20"; null when missing.
        /// </summary>
        public float[] GetAttributeFloats(string attrName)
        {
            string value = GetAttribute(attrName);
            return string.IsNullOrEmpty(value) ? null : value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        public XML GetNode(string selector) => _element.Element(selector) is XElement child ? new XML(child) : null;

        public IEnumerable<XML> Elements(string selector = null) =>
            (selector == null ? _element.Elements() : _element.Elements(selector)).Select(e => new XML(e));
    }
}

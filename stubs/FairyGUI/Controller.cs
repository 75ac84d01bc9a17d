// Stands in for FairyGUI's Controller: the named pages of a component and the selected one.
// Leaves out: gears (a page does not change children by itself here), controller actions, onChanged, home
// page, previousIndex and page editing.
using System;
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
    public class Controller
    {
        private readonly List<string> _pageNames = new List<string>();
        private int _selectedIndex;

        // pages="0,Normal,1,Crit": id and name pairs, as the editor writes them.
        internal Controller(XML xml)
        {
            name = xml.GetAttribute("name", string.Empty);
            string[] pages = xml.GetAttribute("pages", string.Empty).Split(',');
            for (int i = 1; i < pages.Length; i += 2)
            {
                _pageNames.Add(pages[i]);
            }
            _selectedIndex = Math.Min(xml.GetAttributeInt("selected"), _pageNames.Count - 1);
        }

        public string name { get; private set; }

        public int pageCount => _pageNames.Count;

        /// <summary>
        /// An index outside the pages (other than -1, no page) throws.
        /// </summary>
        public int selectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value < -1 || value >= _pageNames.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "Invalid selected index " + value + " for controller " + name);
                }
                _selectedIndex = value;
            }
        }

        /// <summary>
        /// The selected page's name; setting a name no page has selects page 0.
        /// </summary>
        public string selectedPage
        {
            get => _selectedIndex >= 0 ? _pageNames[_selectedIndex] : null;
            set => selectedIndex = Math.Max(0, _pageNames.IndexOf(value));
        }
    }
}

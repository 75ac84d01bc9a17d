// Stands in for FairyGUI's Controller: the number of pages of a component and the selected one.
// Leaves out: gears (a page does not change children by itself here), controller actions, onChanged, home
// page, page names (selectedPage), pageCount, previousIndex and page editing.
using System;
using FairyGUI.Utils;

namespace FairyGUI
{
    public class Controller
    {
        private readonly int _pageCount;
        private int _selectedIndex;

        // pages="0,Normal,1,Crit": id and name pairs, as the editor writes them.
        internal Controller(XML xml)
        {
            name = xml.GetAttribute("name", string.Empty);
            _pageCount = xml.GetAttribute("pages", string.Empty).Split(',').Length / 2;
            _selectedIndex = Math.Min(xml.GetAttributeInt("selected"), _pageCount - 1);
        }

        public string name { get; private set; }

        /// <summary>
        /// An index outside the pages (other than -1, no page) throws.
        /// </summary>
        public int selectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value < -1 || value >= _pageCount)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "Invalid selected index " + value + " for controller " + name);
                }
                _selectedIndex = value;
            }
        }
    }
}

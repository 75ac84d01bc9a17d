// Stands in for UGUI's Text and Dropdown as holders: Text keeps its text (no font); Dropdown keeps
// its value and raises onValueChanged when the value changes. Nothing is drawn or laid out.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public virtual string text { get; set; }
    }

    public class Dropdown : MonoBehaviour
    {
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int _value;

        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        public int value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

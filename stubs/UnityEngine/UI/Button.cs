// Stands in for UGUI's Button as the holder of its onClick event; a click (pointer or submit) is onClick.Invoke().
// Leaves out Selectable (interactable, transitions, navigation) and the event system's pointer handling.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}

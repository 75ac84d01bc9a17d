// Stands in for FairyGUI's event types: EventCallback0, EventContext (only as a type), EventListener,
// PlayCompleteCallback.
// Leaves out: EventCallback1 and the context's members, Add/Remove, EventDispatcher, bubbling and capture
// phases, StopPropagation/PreventDefault, InputEvent.
namespace FairyGUI
{
    public delegate void EventCallback0();

    public delegate void PlayCompleteCallback();

    public class EventContext
    {
    }

    public class EventListener
    {
        private EventCallback0 _callback;

        public void Set(EventCallback0 callback) => _callback = callback;

        public void Clear() => _callback = null;

        /// <summary>
        /// Runs the handler bound when the call starts, so a handler may change the listener.
        /// </summary>
        public void Call() => _callback?.Invoke();
    }
}

// Stands in for FairyGUI's event types: EventCallback0/1, EventContext, EventListener, PlayCompleteCallback.
// Leaves out: EventDispatcher, bubbling and capture phases, StopPropagation/PreventDefault, InputEvent.
namespace FairyGUI
{
    public delegate void EventCallback0();

    public delegate void EventCallback1(EventContext context);

    public delegate void PlayCompleteCallback();

    public class EventContext
    {
        public object sender { get; internal set; }

        public string type { get; internal set; }

        public object data { get; internal set; }
    }

    public class EventListener
    {
        private readonly object _owner;
        private readonly string _type;
        private EventCallback0 _callback0;
        private EventCallback1 _callback1;

        public EventListener(object owner, string type)
        {
            _owner = owner;
            _type = type;
        }

        public string type => _type;

        public bool isEmpty => _callback0 == null && _callback1 == null;

        public void Add(EventCallback0 callback) => _callback0 += callback;

        public void Add(EventCallback1 callback) => _callback1 += callback;

        public void Remove(EventCallback0 callback) => _callback0 -= callback;

        public void Remove(EventCallback1 callback) => _callback1 -= callback;

        public void Set(EventCallback0 callback)
        {
            Clear();
            Add(callback);
        }

        public void Set(EventCallback1 callback)
        {
            Clear();
            Add(callback);
        }

        public void Clear()
        {
            _callback0 = null;
            _callback1 = null;
        }

        /// <summary>
        /// Runs the handlers bound when the call starts, so a handler may change the listener.
        /// </summary>
        public void Call(object data = null)
        {
            EventCallback0 callback0 = _callback0;
            EventCallback1 callback1 = _callback1;
            callback1?.Invoke(new EventContext { sender = _owner, type = _type, data = data });
            callback0?.Invoke();
        }
    }
}

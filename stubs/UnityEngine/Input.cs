// Stands in for UnityEngine.Input with one pointer (mouse button 0 and touch 0 are the same finger), fed by the host
// through InputFeed and applied at the start of the next frame (Host.InputStep): GetMouseButtonDown/Up are true for
// exactly one frame, GetMouseButton while held, GetTouch(0) while held and in the release frame.
// Leaves out other buttons, several touches (multiTouchEnabled is only kept), touchCount, phases, keys, axes,
// the accelerometer and the input manager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Queue<(Vector2 position, bool down)> _queue = new Queue<(Vector2, bool)>();
        private static Vector2 _position;
        private static bool _held;
        private static bool _pressed;
        private static bool _released;

        static Input()
        {
            Host.InputStep += Step;
            Host.Resetting += () =>
            {
                _queue.Clear();
                _position = Vector2.zero;
                _held = _pressed = _released = false;
                multiTouchEnabled = true;
            };
        }

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition => _position;

        public static bool GetMouseButton(int button) => button == 0 && _held;

        public static bool GetMouseButtonDown(int button) => button == 0 && _pressed;

        public static bool GetMouseButtonUp(int button) => button == 0 && _released;

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !(_held || _released))
            {
                throw new ArgumentException("Index out of bounds.");
            }

            return new Touch { position = _position };
        }

        internal static void Enqueue(Vector2 position, bool down) => _queue.Enqueue((position, down));

        // Takes queued moves up to the second press change, so a press and release fed together span two frames.
        private static void Step()
        {
            _pressed = _released = false;
            while (_queue.Count > 0)
            {
                var (position, down) = _queue.Peek();
                if (down != _held && (_pressed || _released))
                {
                    break;
                }

                _queue.Dequeue();
                _position = position;
                if (down != _held)
                {
                    _held = down;
                    _pressed = down;
                    _released = !down;
                }
            }
        }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>Not a Unity API: the host's finger. Each call takes effect at the start of a coming frame.</summary>
    public static class InputFeed
    {
        /// <summary>The finger at screenPos (pixels from the bottom left), pressed or not; a move while held too.</summary>
        public static void Touch(Vector2 screenPos, bool down) => Input.Enqueue(screenPos, down);

        /// <summary>A press then a release at screenPos, on two successive frames.</summary>
        public static void Tap(Vector2 screenPos)
        {
            Touch(screenPos, true);
            Touch(screenPos, false);
        }
    }
}

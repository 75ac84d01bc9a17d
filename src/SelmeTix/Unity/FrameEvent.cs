/*
 * Coalesces calls: however many times Invoke runs in one frame, the action is scheduled only once,
 * through a zero-delay Timer timeout.
 */
using System;
using UnityEngine;
using SelmeTix.Time;

namespace SelmeTix.Unity
{
    public struct FrameEvent
    {
        private readonly Action _act;
        private readonly Action _onInvokeTimeout;

        private int _invokeFrame;

        public FrameEvent(Action act)
        {
            this = default;
            _act = act;
            // The delegate is cached so that each Invoke does not allocate a new one. Because this
            // is a struct, copies keep separate frame stamps.
            _onInvokeTimeout = OnInvokeTimeout;

            _invokeFrame = 0;
        }

        public void Invoke()
        {
            int frame = UnityEngine.Time.frameCount;
            if (frame == _invokeFrame)
            {
                // 本帧已经调度过了
                return;
            }

            _invokeFrame = frame;
            Timer.SetTimeout(0, _onInvokeTimeout);
        }

        private void OnInvokeTimeout()
        {
            _act?.Invoke();
        }
    }
}

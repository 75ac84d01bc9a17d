using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SelmeTix.Time
{
    /// <summary>
    /// Timeouts, intervals and coroutines run by one hidden, always-active object, so they go on
    /// whoever asked for them. Ids are never 0; 0 means "no timer". A timer set during a frame is
    /// first ticked on the next frame. Scaled timers stand still while the time scale is 0.
    /// </summary>
    public static class Timer
    {
        private class Entry
        {
            public uint Id;
            public float Interval;
            public float Elapse;
            public bool Repeat;
            public bool Unscaled;
            public int Frame;
            public Action Act;
            public Action<float> Tick;
        }

        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                Timer.Update();
            }
        }

        private static readonly List<Entry> _entries = new List<Entry>();
        private static readonly List<Entry> _ticking = new List<Entry>();
        private static Runner _runner;
        private static uint _lastId;

        private static Runner GetRunner()
        {
            if (_runner == null)
            {
                // The previous runner went with its world, and so did its timers.
                _entries.Clear();
                var go = new GameObject("SelmeTix.Timer");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }

            return _runner;
        }

        private static uint Add(float interval, bool repeat, bool unscaled, Action act, Action<float> tick)
        {
            GetRunner();
            if (++_lastId == 0)
            {
                _lastId = 1;
            }

            _entries.Add(new Entry
            {
                Id = _lastId,
                Interval = interval,
                Repeat = repeat,
                Unscaled = unscaled,
                Frame = UnityEngine.Time.frameCount,
                Act = act,
                Tick = tick
            });
            return _lastId;
        }

        public static uint SetTimeout(float delay, Action callback, bool unscaled = false)
        {
            return Add(delay, false, unscaled, callback, null);
        }

        public static uint SetInterval(float interval, Action callback, bool unscaled = false)
        {
            return Add(interval, true, unscaled, callback, null);
        }

        /// <summary>
        /// The callback gets the time passed since its last call.
        /// </summary>
        public static uint SetInterval(float interval, Action<float> callback, bool unscaled = false)
        {
            return Add(interval, true, unscaled, null, callback);
        }

        public static void CancelInterval(ref uint id)
        {
            uint target = id;
            _entries.RemoveAll(e => e.Id == target);
            id = 0;
        }

        public static Coroutine SetCoroutine(IEnumerator routine)
        {
            return GetRunner().StartCoroutine(routine);
        }

        private static void Update()
        {
            int frame = UnityEngine.Time.frameCount;
            _ticking.Clear();
            _ticking.AddRange(_entries);
            foreach (var e in _ticking)
            {
                // Skips timers set this frame and those cancelled by an earlier callback.
                if (e.Frame == frame || !_entries.Contains(e))
                {
                    continue;
                }

                e.Elapse += e.Unscaled ? UnityEngine.Time.unscaledDeltaTime : UnityEngine.Time.deltaTime;
                if (e.Elapse < e.Interval)
                {
                    continue;
                }

                float elapse = e.Elapse;
                if (e.Repeat)
                {
                    // An interval keeps its beat; a ticking callback counts from its last call.
                    e.Elapse = e.Tick == null && e.Interval > 0 ? e.Elapse - e.Interval : 0;
                }
                else
                {
                    _entries.Remove(e);
                }

                if (e.Tick != null)
                {
                    e.Tick(elapse);
                }
                else
                {
                    e.Act?.Invoke();
                }
            }
        }
    }
}

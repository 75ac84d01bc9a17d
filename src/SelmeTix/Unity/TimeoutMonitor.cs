/*
 * Tracks targets that each time out a given number of seconds after Add, measured in scaled game
 * time. Entries sit in a priority queue ordered by remaining time, so the soonest to expire is on
 * top. CheckTimeouts pops and reports every expired entry, at most once per check interval.
 */
using System;
using SelmeTix.Algorithm;
using UnityEngine;

namespace SelmeTix.Unity
{
    public class TimeoutMonitor<T>
    {
        private readonly PriorityQueue<Entity> _entityQueue;
        private readonly Action<T> _onTargetTimeout;
        private readonly float _checkInterval;

        private float _lastCheckTime;

        private static int CompareRemainTime(ref Entity a, ref Entity b)
        {
            float now = UnityEngine.Time.time;
            // All entries lose remaining time at the same rate, so this order matches expiry order
            // (start plus length) whatever now is; equal times compare as 1.
            return a.RemainTime(now) < b.RemainTime(now) ? -1 : 1;
        }

        public TimeoutMonitor(float checkInterval, Action<T> onTargetTimeout)
        {
            _checkInterval = checkInterval;
            _onTargetTimeout = onTargetTimeout;

            _entityQueue = new PriorityQueue<Entity>(CompareRemainTime);
        }

        public TimeoutMonitor(int initSize, float checkInterval, Action<T> onTargetTimeout)
        {
            _checkInterval = checkInterval;
            _onTargetTimeout = onTargetTimeout;

            _entityQueue = new PriorityQueue<Entity>(initSize, CompareRemainTime);
        }

        public void Add(T target, float duration)
        {
            _entityQueue.Push(new Entity(target, duration));
        }

        public void CheckTimeouts()
        {
            float now = UnityEngine.Time.time;
            // Example: with interval 0.5 and the last check at 10.0, a call at 10.4 returns early
            // and one at 10.6 runs, so a timeout can be reported up to the interval late.
            if (now - _lastCheckTime <= _checkInterval)
            {
                // Check at a fixed interval for optimization
                return;
            }

            _lastCheckTime = now;

            int count = _entityQueue.Count;
            if (count == 0)
            {
                return;
            }

            ref Entity e = ref _entityQueue.Peak;
            while (e.RemainTime(now) <= 0)
            {
                _onTargetTimeout?.Invoke(e.Target);

                _entityQueue.Pop();

                if (_entityQueue.Count == 0)
                {
                    break;
                }

                // Re-read after each Pop, since the top slot now holds the next entry.
                e = ref _entityQueue.Peak;
            }
        }

        public void ForceAllTimeout()
        {
            while (_entityQueue.Count > 0)
            {
                ref Entity e = ref _entityQueue.Peak;
                _onTargetTimeout?.Invoke(e.Target);

                _entityQueue.Pop();
            }
        }

        public void Clear()
        {
            _entityQueue.Clear();
        }

        private readonly struct Entity
        {
            public readonly T Target;

            private readonly float _length;
            private readonly float _start;

            public Entity(T target, float length)
            {
                Target = target;
                _length = length;
                _start = UnityEngine.Time.time;
            }

            public float RemainTime(float now)
            {
                // Example: length 3 added at time 5 gives 1 at time 7 and -1 at time 9.
                return _length - (now - _start);
            }
        }
    }
}

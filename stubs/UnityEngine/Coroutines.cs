// Stands in for Unity's coroutines and yield instructions: Coroutine, WaitForSeconds (scaled game
// time), WaitForSecondsRealtime, WaitUntil, WaitWhile, CustomYieldInstruction and AsyncOperation.
// A coroutine runs its first step inside StartCoroutine, then resumes once per frame after Update. A yielded
// IEnumerator (a CustomYieldInstruction included) runs as a sub-routine at once, and the caller goes on in the same
// step when it ends. Coroutines stop with StopCoroutine, when their behaviour is destroyed, or when its GameObject
// stops being active; not when only enabled = false.
// Leaves out YieldInstruction (no common base), WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation's
// progress/completed/priority/allowSceneActivation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _frame;
        private double _until;
        internal bool _done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine 'routine' is null");
                return null;
            }

            if (!owner.gameObject.Live)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }

            var co = new Coroutine(owner, routine);
            (owner._routines ??= new List<Coroutine>()).Add(co);
            Host._coroutines.Add(co);
            co.Step(false);
            return co;
        }

        internal static void ResumeAll()
        {
            var all = Host._coroutines;
            int n = all.Count;
            for (int i = 0; i < n; i++)
            {
                var co = all[i];
                if (!co._done && co.Ready())
                {
                    co.Step(true);
                }
            }

            all.RemoveAll(co => co._done);
        }

        internal void Finish()
        {
            _done = true;
            _owner._routines?.Remove(this);
        }

        private bool Ready()
        {
            switch (_wait)
            {
                case WaitForSeconds _:
                    return Time.frameCount > _frame && Time._time + 1e-6 >= _until;
                case Coroutine other:
                    return other._done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return Time.frameCount > _frame;
            }
        }

        private void Step(bool logErrors)
        {
            while (!_done)
            {
                var top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish();
                    if (!logErrors)
                    {
                        throw;
                    }

                    Debug.LogException(e);
                    return;
                }

                if (_done)
                {
                    return;
                }

                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Finish();
                        return;
                    }

                    continue;
                }

                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }

                _wait = current;
                _frame = Time.frameCount;
                if (current is WaitForSeconds seconds)
                {
                    _until = Time._time + seconds._seconds;
                }

                return;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    // The wait starts when it is first evaluated and re-arms when it ends or on Reset, so one instance can be reused.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _time;
        private double _until = -1;

        public WaitForSecondsRealtime(float time)
        {
            _time = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (_until < 0)
                {
                    _until = Time._unscaled + _time;
                }

                if (Time._unscaled + 1e-6 < _until)
                {
                    return true;
                }

                _until = -1;
                return false;
            }
        }

        public override void Reset() => _until = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    // Stand-ins that run work (web requests, bundle loads) say when it is done.
    public abstract class AsyncOperation
    {
        public abstract bool isDone { get; }
    }
}

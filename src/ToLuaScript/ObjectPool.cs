using System.Collections.Generic;
using UnityEngine.Events;

namespace ToLuaScript
{
    /// <summary>
    /// A copy of UGUI's internal pool: Get hands out a kept instance or a new one, Release keeps it for the next Get.
    /// onGet and onRelease (either may be null) run on each instance as it passes.
    /// </summary>
    internal class ObjectPool<T> where T : new()
    {
        private readonly Stack<T> _stack = new Stack<T>();
        private readonly UnityAction<T> _onGet;
        private readonly UnityAction<T> _onRelease;

        public ObjectPool(UnityAction<T> onGet, UnityAction<T> onRelease)
        {
            _onGet = onGet;
            _onRelease = onRelease;
        }

        public T Get()
        {
            T element = _stack.Count > 0 ? _stack.Pop() : new T();
            _onGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            _onRelease?.Invoke(element);
            _stack.Push(element);
        }
    }
}

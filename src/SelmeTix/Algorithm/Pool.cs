using System.Collections.Generic;

namespace SelmeTix.Algorithm
{
    /// <summary>
    /// A free list of idle instances, keeping at most maxSize of them. An instance that the pool
    /// does not keep is destroyed.
    /// </summary>
    public abstract class Pool<T>
    {
        private readonly Stack<T> _idle = new Stack<T>();
        private readonly int _maxSize;

        protected Pool(int maxSize = int.MaxValue)
        {
            _maxSize = maxSize;
        }

        protected abstract T CreateInstance();

        protected abstract void DestroyInstance(T inst);

        public virtual T Get()
        {
            return _idle.Count > 0 ? _idle.Pop() : CreateInstance();
        }

        /// <summary>
        /// Returns false when the pool is full; the instance is then destroyed.
        /// </summary>
        public virtual bool Recycle(T inst)
        {
            if (_idle.Count >= _maxSize)
            {
                DestroyInstance(inst);
                return false;
            }

            _idle.Push(inst);
            return true;
        }

        public void Preheat(int count)
        {
            for (int i = 0; i < count && _idle.Count < _maxSize; i++)
            {
                // Through Recycle, so a preheated instance is parked as a recycled one is.
                Recycle(CreateInstance());
            }
        }

        public void Clear()
        {
            while (_idle.Count > 0)
            {
                DestroyInstance(_idle.Pop());
            }
        }
    }
}

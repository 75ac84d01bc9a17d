/*
 * Pools components of type T added to one shared GameObject. New instances come from AddComponent
 * on it, and discarded ones are destroyed as components, which leaves the GameObject in place.
 */
using UnityEngine;

namespace SelmeTix.Unity
{
    public class ComponentPool<T> : Algorithm.Pool<T> where T : Component
    {
        private readonly GameObject _go;

        public ComponentPool(GameObject go, int maxSize) : base(maxSize)
        {
            _go = go;
        }

        protected override T CreateInstance()
        {
            return _go.AddComponent<T>();
        }

        protected override void DestroyInstance(T inst)
        {
            Object.Destroy(inst);
        }
    }
}

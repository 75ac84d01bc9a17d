/*
 * Pools instances of a prefab component and marks recycled ones by parenting them under a root
 * transform. Get takes an instance from the base pool, with the prefab instantiated when a new one
 * is needed. It then places the instance either at world coordinates with no parent, or under a
 * given parent in local coordinates. Recycle hands an instance back and, when the base pool
 * accepts it, moves it under the root; IsRecycled reads that parent.
 */
using System;
using UnityEngine;

namespace SelmeTix.Unity
{
    public class PrefabPool<T> : Algorithm.Pool<T> where T : Component
    {
        private readonly Transform _root;
        private readonly T _prefab;

        public Transform Root => _root;

        public PrefabPool(string name, T prefab, int maxSize) : base(maxSize)
        {
            var go = new GameObject(name);
            // The root starts inactive, so instances parented under it are hidden in the
            // hierarchy.
            go.SetActive(false);
            _root = go.transform;
            _prefab = prefab;
        }

        public PrefabPool(Transform root, T prefab, int maxSize) : base(maxSize)
        {
            _root = root;
            _prefab = prefab;
        }

        protected override T CreateInstance()
        {
            return UnityEngine.Object.Instantiate(_prefab);
        }

        protected override void DestroyInstance(T inst)
        {
            UnityEngine.Object.Destroy(inst.gameObject);
        }

        #region Get released instance

        public T Get(Vector3 pos, Quaternion rot, Vector3 scale)
        {
            T inst = base.Get();

            Transform trans = inst.transform;
            // Detaching first makes the world values below the instance's final transform; with no
            // parent, localScale is the world scale.
            trans.SetParent(null);
            trans.position = pos;
            trans.rotation = rot;
            trans.localScale = scale;

            return inst;
        }

        public T Get(Vector3 pos, Quaternion rot)
        {
            return Get(pos, rot, Vector3.one);
        }

        public T Get(Vector3 pos)
        {
            return Get(pos, Quaternion.identity, Vector3.one);
        }

        public override T Get()
        {
            return Get(Vector3.zero, Quaternion.identity, Vector3.one);
        }

        #endregion

        #region Get from parent

        public T Get(Transform parent, Vector3 localPos, Quaternion localRot, Vector3 localScale)
        {
            T inst = base.Get();

            Transform trans = inst.transform;
            // The local values are applied after parenting, so they are relative to the given
            // parent.
            trans.SetParent(parent);
            trans.localPosition = localPos;
            trans.localRotation = localRot;
            trans.localScale = localScale;

            return inst;
        }

        public T Get(Transform parent, Vector3 localPos, Quaternion localRot)
        {
            return Get(parent, localPos, localRot, Vector3.one);
        }

        public T Get(Transform parent, Vector3 localPos)
        {
            return Get(parent, localPos, Quaternion.identity, Vector3.one);
        }

        public T Get(Transform parent)
        {
            return Get(parent, Vector3.zero, Quaternion.identity, Vector3.one);
        }

        #endregion

        #region Recycle

        public bool IsRecycled(T inst)
        {
            return inst.transform.parent == _root;
        }

        public override bool Recycle(T inst)
        {
            Transform trans = inst.transform;
            // Any instance already under the root counts as recycled, so a second Recycle of the
            // same instance throws.
            if (trans.parent == _root)
            {
                throw new Exception("Repeated recycle");
            }

            var success = base.Recycle(inst);
            // When the base pool refuses the instance, its parent is left unchanged.
            if (success)
            {
                trans.SetParent(_root);
            }

            return success;
        }

        #endregion
    }
}

/*
 * Lazy singleton MonoBehaviour: Inst or Initial creates a GameObject named after T, adds T to it
 * and marks it DontDestroyOnLoad. AddComponent runs Awake immediately, and Awake stores the
 * instance, so _inst is set by the time CreateInstance returns.
 */
using System;
using UnityEngine;

namespace SelmeTix.Unity
{
    /// <summary>
    /// Behaviour that never destroy
    /// </summary>
    public class StaticBehaviour<T> : MonoBehaviour where T : StaticBehaviour<T>
    {
        private static T _inst;

        private static void CreateInstance()
        {
            var typeName = typeof(T).Name;
            var go = new GameObject(typeName);
            go.AddComponent<T>();

            DontDestroyOnLoad(go);
        }

        protected static T Inst
        {
            get
            {
                if (!_inst)
                {
                    CreateInstance();
                }

                return _inst;
            }
        }

        public static void Initial()
        {
            if (!_inst)
            {
                CreateInstance();
            }
        }

        protected virtual void Awake()
        {
            // A second T throws here. Subclasses that override Awake must call this base method to
            // register.
            if (_inst != null)
            {
                throw new Exception("StaticBehaviour can not have more than one instance");
            }

            _inst = this as T;
        }
    }
}

// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour. Message methods (Awake, OnEnable, Start, Update,
// FixedUpdate, OnDisable, OnDestroy, OnApplicationPause, OnLevelWasLoaded) are found by reflection and run by
// Host; coroutines are in Coroutines.cs.
// Leaves out tags on components, Invoke/InvokeRepeating, SendMessage, StartCoroutine(string) and
// StopCoroutine(IEnumerator/string).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        /// <summary>
        /// Still returns the old object after the component has been destroyed, whereas Unity
        /// throws a MissingReferenceException when gameObject is read on a destroyed component.
        /// </summary>
        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    if (this is MonoBehaviour mb)
                    {
                        Host.RefreshBehaviour(mb);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _onEnabled;
        internal bool _started;
        internal List<Coroutine> _routines;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null && routine._owner == this)
            {
                routine.Finish();
            }
        }

        public void StopAllCoroutines()
        {
            if (_routines != null)
            {
                foreach (var routine in _routines.ToArray())
                {
                    routine.Finish();
                }
            }
        }

        public static void print(object message) => Debug.Log(message);
    }
}

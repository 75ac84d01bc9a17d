// Stands in for UnityEngine.GameObject: components ([RequireComponent] honoured, Awake/OnEnable at once on live
// objects), activation down the hierarchy, layer, tag, and lookup by name or tag among active scene objects.
// Leaves out SendMessage, CompareTag, the static CreatePrimitive/Find*s, the params-Type constructor and path
// lookups in Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _prefab;
        internal bool _keep;
        private readonly Transform _transform;

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            Host.Register(this);
        }

        public Transform transform => _transform;

        public int layer { get; set; }

        /// <summary>
        /// Takes any string, and layer takes any int. Unity throws for a tag not defined in the
        /// project and logs an error for a layer outside 0..31.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (_transform._parent is null || _transform._parent.gameObject.activeInHierarchy);

        internal GameObject Root
        {
            get
            {
                var t = _transform;
                while (t._parent is not null)
                {
                    t = t._parent;
                }

                return t.gameObject;
            }
        }

        // Live objects get messages: in the scene (not part of a host prefab), active in the hierarchy, not dying.
        internal bool Live => !_dying && activeInHierarchy && !Root._prefab;

        public static GameObject Find(string name) => Host.FindGameObject(go => go.name == name);

        /// <summary>
        /// A tag that is not defined just finds nothing and gives null here, whereas Unity throws a
        /// UnityException for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Host.FindGameObject(go => go.tag == tag);

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                Host.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var type in require.Types)
                {
                    if (!type.IsAbstract && GetComponent(type) is null)
                    {
                        AddComponent(type);
                    }
                }
            }

            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                Host.Track(mb);
                Host.RefreshBehaviour(mb);
            }

            return c;
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        internal Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);

        public T GetComponent<T>()
        {
            foreach (var c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }

            return default;
        }

        public T[] GetComponents<T>() => Collect<T>(false).ToArray();

        public T GetComponentInChildren<T>()
        {
            var all = Collect<T>(true);
            return all.Count > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => Collect<T>(true).ToArray();

        // Own components first, then the children depth first; inactive objects are skipped when going deep.
        private List<T> Collect<T>(bool deep, List<T> results = null)
        {
            results ??= new List<T>();
            if (deep && !activeInHierarchy)
            {
                return results;
            }

            foreach (var c in _components)
            {
                if (c is T t)
                {
                    results.Add(t);
                }
            }

            if (deep)
            {
                foreach (var child in _transform._children)
                {
                    child.gameObject.Collect(true, results);
                }
            }

            return results;
        }
    }
}

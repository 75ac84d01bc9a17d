// Not a Unity API: the host's side of the engine stand-in. A deterministic frame loop (1/60 s unscaled per frame),
// the lifecycle bookkeeping behind the object model (Awake/OnEnable/Start/Update/FixedUpdate/OnDisable/OnDestroy),
// end-of-frame destruction, prefabs built in code, scene loads and application messages.
// Exceptions from messages reach the code that caused them (AddComponent, SetActive, Instantiate, StartCoroutine...);
// messages run by the loop itself (Start, Update, FixedUpdate, coroutines, destruction, broadcasts) log them through
// Debug.LogException and go on, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        private const double FrameTime = 1.0 / 60;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _starts = new List<MonoBehaviour>();
        private static readonly List<Object> _doomed = new List<Object>();
        private static readonly Dictionary<(Type, string), (MethodInfo method, bool arg)> _messages =
            new Dictionary<(Type, string), (MethodInfo, bool)>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static int _level;

        /// <summary>Runs after each FixedUpdate step (2D physics hooks in here).</summary>
        public static Action PhysicsStep;

        /// <summary>Runs at the start of each frame, after time has advanced (input is fed here).</summary>
        public static Action InputStep;

        /// <summary>Raised at the end of Reset, so other stand-ins can drop their own state.</summary>
        public static event Action Resetting;

        static Host()
        {
            Reset();
        }

        internal static int Generation { get; private set; }

        /// <summary>
        /// Destroys every object (OnDisable/OnDestroy run on live ones), clears all engine state, puts time and frame
        /// at 0, reseeds Random, places the Application paths under runFolder (default ./run) and reloads PlayerPrefs
        /// from there. Objects from before the reset compare equal to null.
        /// </summary>
        public static void Reset(string runFolder = null)
        {
            foreach (var go in _objects.ToArray())
            {
                if (go.transform._parent is null)
                {
                    DestroyNow(go);
                }
            }

            Generation++;
            _objects.Clear();
            _behaviours.Clear();
            _starts.Clear();
            _doomed.Clear();
            _coroutines.Clear();
            _level = 0;
            Time.Restart();
            Random.Restart();
            Application.Place(runFolder ?? Path.Combine(Directory.GetCurrentDirectory(), "run"));
            PlayerPrefs.Load();
            Debug.unityLogger.logEnabled = true;
            Resetting?.Invoke();
        }

        /// <summary>
        /// One frame: time advances, then input, pending Starts, the FixedUpdate steps (each followed by PhysicsStep),
        /// Update, coroutines, and the destruction of what was destroyed during the frame.
        /// </summary>
        public static void Frame()
        {
            Time.Advance(FrameTime);
            InputStep?.Invoke();
            RunStarts();
            while (Time.NextFixedStep())
            {
                Broadcast("FixedUpdate");
                PhysicsStep?.Invoke();
            }

            RunStarts();
            Broadcast("Update");
            Coroutine.ResumeAll();
            for (int i = 0; i < _doomed.Count; i++)
            {
                DestroyNow(_doomed[i]);
            }

            _doomed.Clear();
            Compact();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until done() holds (checked before each frame); false if maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                {
                    return true;
                }

                Frame();
            }

            return done();
        }

        /// <summary>A GameObject outside the scene: no messages run on it, lookups don't see it, Instantiate copies it.</summary>
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name) { _prefab = true };
        }

        /// <summary>
        /// Unloads the scene (every object not kept by DontDestroyOnLoad, at once), lets build make the next one, then
        /// sends OnLevelWasLoaded to every live behaviour.
        /// </summary>
        public static void LoadScene(Action build)
        {
            foreach (var go in _objects.ToArray())
            {
                if (go.transform._parent is null && !go._keep && !go._prefab)
                {
                    DestroyNow(go);
                }
            }

            Compact();
            build?.Invoke();
            _level++;
            Notify("OnLevelWasLoaded", _level);
        }

        public static void Pause(bool paused) => Notify("OnApplicationPause", paused);

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static void Track(MonoBehaviour mb) => _behaviours.Add(mb);

        /// <summary>Sends a message to every script on the object, enabled or not (collision messages).</summary>
        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && mb._awoken && !mb._dying)
                {
                    Call(mb, message, arg, true);
                }
            }
        }

        internal static GameObject FindGameObject(Func<GameObject, bool> match)
        {
            foreach (var go in _objects)
            {
                if (Object.Alive(go) && go.Live && match(go))
                {
                    return go;
                }
            }

            return null;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (var go in _objects)
            {
                if (Object.Alive(go) && go.Live)
                {
                    var c = go.GetComponent(type);
                    if (c is not null)
                    {
                        return c;
                    }
                }
            }

            return null;
        }

        // Brings every behaviour of the subtree in line with its object's state: Awake the first time it is live,
        // OnEnable/OnDisable as it turns on or off, its coroutines stopped when it stops being live.
        internal static void Refresh(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    RefreshBehaviour(mb);
                }
            }

            foreach (var child in go.transform._children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb._dying || !Object.Alive(mb))
            {
                return;
            }

            var go = mb.gameObject;
            if (!mb._awoken && go.Live)
            {
                mb._awoken = true;
                Call(mb, "Awake", null, false);
            }

            bool live = go.Live;
            bool on = live && mb._awoken && mb.enabled;
            if (on && !mb._onEnabled)
            {
                mb._onEnabled = true;
                if (!mb._started)
                {
                    _starts.Add(mb);
                }

                Call(mb, "OnEnable", null, false);
            }
            else if (!on && mb._onEnabled)
            {
                mb._onEnabled = false;
                Call(mb, "OnDisable", null, false);
            }

            if (!live)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!Object.Alive(obj))
            {
                return;
            }

            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else
            {
                _doomed.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj) || obj._dying)
            {
                return;
            }

            var components = new List<Component>();
            var objects = new List<GameObject>();
            if (obj is GameObject go)
            {
                Gather(go, objects, components);
            }
            else if (obj is Component c)
            {
                components.Add(c);
            }

            obj._dying = true;
            objects.ForEach(o => o._dying = true);
            components.ForEach(c => c._dying = true);
            foreach (var c in components)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb._onEnabled)
                    {
                        mb._onEnabled = false;
                        Call(mb, "OnDisable", null, true);
                    }
                }
            }

            foreach (var c in components)
            {
                if (c is MonoBehaviour mb && mb._awoken)
                {
                    Call(mb, "OnDestroy", null, true);
                }
            }

            obj._destroyed = true;
            foreach (var c in components)
            {
                c._destroyed = true;
                c.gameObject._components.Remove(c);
            }

            objects.ForEach(o => o._destroyed = true);
            if (obj is GameObject root)
            {
                root.transform.SetParentQuietly(null, false);
            }
        }

        private static void Gather(GameObject go, List<GameObject> objects, List<Component> components)
        {
            objects.Add(go);
            components.AddRange(go._components);
            foreach (var child in go.transform._children)
            {
                Gather(child.gameObject, objects, components);
            }
        }

        private static void Compact()
        {
            _objects.RemoveAll(go => go._destroyed);
            _behaviours.RemoveAll(mb => mb._destroyed);
        }

        private static void RunStarts()
        {
            while (_starts.Count > 0)
            {
                var pending = _starts.ToArray();
                _starts.Clear();
                foreach (var mb in pending)
                {
                    if (mb._started || !mb._onEnabled || mb._dying)
                    {
                        continue;
                    }

                    mb._started = true;
                    try
                    {
                        if (Call(mb, "Start", null, false) is IEnumerator routine)
                        {
                            mb.StartCoroutine(routine);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        private static void Broadcast(string message)
        {
            int n = _behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var mb = _behaviours[i];
                if (mb._started && mb._onEnabled && !mb._destroyed)
                {
                    Call(mb, message, null, true);
                }
            }
        }

        private static void Notify(string message, object arg)
        {
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb._awoken && !mb._dying && mb.gameObject.Live)
                {
                    Call(mb, message, arg, true);
                }
            }
        }

        internal static object Call(MonoBehaviour mb, string message, object arg, bool logErrors)
        {
            var (method, takesArg) = Message(mb.GetType(), message);
            if (method == null)
            {
                return null;
            }

            try
            {
                return method.Invoke(mb, takesArg ? new[] { arg } : null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                if (!logErrors)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }

                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // Declared at any access level on the script or its bases; a parameterless form wins over a one-argument one.
        private static (MethodInfo, bool) Message(Type type, string name)
        {
            if (_messages.TryGetValue((type, name), out var found))
            {
                return found;
            }

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; found.method == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && count <= 1 && !m.ContainsGenericParameters && (found.method == null || count == 0))
                    {
                        found = (m, count == 1);
                    }
                }
            }

            return _messages[(type, name)] = found;
        }
    }
}

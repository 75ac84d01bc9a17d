// Stands in for FairyGUI's GRoot, Window and Stage. GRoot is the top of the UI tree (the screen in design units
// after SetContentScaleFactor); a hidden "Stage" GameObject drives the UI on the host's frame loop: clicks from
// the mouse state, transitions by real time, then OnUpdate of the visible components. The stage also makes the
// kept "Stage Camera": orthographic over the screen at 100 pixels a unit, from z -10.
// Leaves out: ShowWindow/HideWindow, Window.Hide/isShowing, popups, tooltips, modal layers and window frames,
// window animations, focus, keyboard, multi-touch, drag, touch events other than click, the stage's display tree
// and the camera's other settings. A Host.Reset drops the UI tree, the packages and the playing transitions.
using System;
using UnityEngine;

namespace FairyGUI
{
    public class GRoot : GComponent
    {
        private static GRoot _inst;

        private GRoot()
        {
            name = "GRoot";
            SetSize(Screen.width / contentScaleFactor, Screen.height / contentScaleFactor);
        }

        public static GRoot inst
        {
            get
            {
                Stage.EnsureEngine();
                return _inst ??= new GRoot();
            }
        }

        /// <summary>
        /// Screen pixels per design unit.
        /// </summary>
        public static float contentScaleFactor { get; private set; } = 1;

        /// <summary>
        /// Scales the design size to fit the screen (the smaller of the two ratios) and sizes GRoot to the
        /// screen in design units.
        /// </summary>
        public void SetContentScaleFactor(int designResolutionX, int designResolutionY)
        {
            contentScaleFactor = Math.Min((float)Screen.width / designResolutionX, (float)Screen.height / designResolutionY);
            SetSize(Screen.width / contentScaleFactor, Screen.height / contentScaleFactor);
        }

        // The root if one exists, without making one.
        internal static GRoot current => _inst;

        internal static void Drop()
        {
            _inst = null;
            contentScaleFactor = 1;
        }
    }

    public class Window : GComponent
    {
        private GComponent _contentPane;

        /// <summary>
        /// The window's content, set once; the window takes its size.
        /// </summary>
        public GComponent contentPane
        {
            get => _contentPane;
            set
            {
                _contentPane = value;
                AddChild(value);
                SetSize(value.width, value.height);
            }
        }

        /// <summary>
        /// Adds the window to GRoot on top (or brings it there).
        /// </summary>
        public void Show() => GRoot.inst.AddChild(this);

        /// <summary>
        /// Sizes the window and its content to GRoot.
        /// </summary>
        public void MakeFullScreen()
        {
            SetSize(GRoot.inst.width, GRoot.inst.height);
            if (_contentPane != null)
            {
                _contentPane.SetSize(width, height);
            }
        }
    }

    public static class Stage
    {
        private static StageEngine _engine;
        private static GObject _pressed;

        static Stage() => Host.Resetting += OnHostReset;

        /// <summary>
        /// True when the mouse (or touch) is over a visible, touchable UI object.
        /// </summary>
        public static bool isTouchOnUI => TouchTarget() != null;

        internal static void EnsureEngine()
        {
            if (_engine == null)
            {
                GameObject go = new GameObject("Stage");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _engine = go.AddComponent<StageEngine>();
                Camera camera = new GameObject("Stage Camera").AddComponent<Camera>();
                UnityEngine.Object.DontDestroyOnLoad(camera.gameObject);
                camera.orthographicSize = Screen.height / 200f;
                camera.transform.position = new Vector3(0, 0, -10);
            }
        }

        private static GObject TouchTarget()
        {
            Vector3 mouse = Input.mousePosition;
            float scale = GRoot.contentScaleFactor;
            return GRoot.inst.HitTest(mouse.x / scale, (Screen.height - mouse.y) / scale);
        }

        // One UI frame: a press and release on the same object is a click on it and on its ancestors.
        internal static void Tick()
        {
            if (Input.GetMouseButtonDown(0))
            {
                _pressed = TouchTarget();
            }
            if (Input.GetMouseButtonUp(0))
            {
                GObject target = TouchTarget();
                if (target != null && target == _pressed)
                {
                    for (GObject obj = target; obj != null; obj = obj.parent)
                    {
                        obj.onClick.Call();
                    }
                }
                _pressed = null;
            }
            Transition.AdvanceAll(Time.unscaledDeltaTime);
            GRoot.inst.UpdateTree();
        }

        private static void OnHostReset()
        {
            _engine = null;
            _pressed = null;
            Transition.StopAll();
            GRoot.Drop();
            UIPackage.RemoveAllPackages();
        }
    }

    internal class StageEngine : MonoBehaviour
    {
        private void Update() => Stage.Tick();
    }
}

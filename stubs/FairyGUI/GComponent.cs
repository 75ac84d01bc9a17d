// Stands in for FairyGUI's GComponent (this project's fork: virtual ConstructFromXML, OnEnable/OnDisable,
// public OnUpdate): children, controllers and transitions built from the component's XML description.
// Leaves out: child indexes, Dispose, scrolling, masks, opaque hit areas, child sorting, batching, bounds,
// relations, gears and the binary package format.
using System.Collections.Generic;
using FairyGUI.Utils;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        private readonly List<GObject> _children = new List<GObject>();
        private readonly List<Controller> _controllers = new List<Controller>();
        private readonly List<Transition> _transitions = new List<Transition>();

        /// <summary>
        /// Adding a child that is already here moves it to the top.
        /// </summary>
        public GObject AddChild(GObject child)
        {
            if (child.parent == this)
            {
                _children.Remove(child);
                _children.Add(child);
                return child;
            }
            child.RemoveFromParent();
            _children.Add(child);
            child.parent = this;
            if (onStage)
            {
                child.NotifyStage(true);
            }
            return child;
        }

        public GObject RemoveChild(GObject child)
        {
            if (child.parent == this)
            {
                bool wasOnStage = onStage;
                _children.Remove(child);
                child.parent = null;
                if (wasOnStage)
                {
                    child.NotifyStage(false);
                }
            }
            return child;
        }

        /// <summary>
        /// The first child with this name, or null.
        /// </summary>
        public GObject GetChild(string childName) => _children.Find(c => c.name == childName);

        internal GObject GetChildById(string childId) => _children.Find(c => c.id == childId);

        public Controller GetController(string controllerName) => _controllers.Find(c => c.name == controllerName);

        public Transition GetTransition(string transitionName) => _transitions.Find(t => t.name == transitionName);

        /// <summary>
        /// Builds the size, controllers, children and transitions of the component's description; each child
        /// is built, set up from its element, then added in order.
        /// </summary>
        public virtual void ConstructFromXML(XML xml)
        {
            float[] size = xml.GetAttributeFloats("size");
            if (size != null)
            {
                SetSize(size[0], size[1]);
            }
            foreach (XML cxml in xml.Elements("controller"))
            {
                _controllers.Add(new Controller(cxml));
            }
            foreach (XML element in xml.GetNode("displayList")?.Elements() ?? new XML[0])
            {
                GObject child = package.CreateChild(element);
                child.SetupFromXML(element);
                AddChild(child);
            }
            foreach (XML txml in xml.Elements("transition"))
            {
                _transitions.Add(new Transition(this, txml));
            }
        }

        // Called when the component joins GRoot's tree (with its children after it) and when it leaves it.
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Runs once a frame while the component is visible on the stage.
        /// </summary>
        public virtual void OnUpdate()
        {
        }

        internal override void NotifyStage(bool added)
        {
            if (added)
            {
                OnEnable();
            }
            foreach (GObject child in _children.ToArray())
            {
                child.NotifyStage(added);
            }
            if (!added)
            {
                OnDisable();
            }
        }

        // Called by the stage each frame: OnUpdate on this and on its visible child components.
        internal void UpdateTree()
        {
            OnUpdate();
            foreach (GObject child in _children.ToArray())
            {
                if (child is GComponent com && com.visible && com.parent == this)
                {
                    com.UpdateTree();
                }
            }
        }

        // The topmost visible, touchable leaf under a point given in this component's coordinates.
        internal GObject HitTest(float px, float py)
        {
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                GObject child = _children[i];
                float cx = px - child.x;
                float cy = py - child.y;
                GObject hit = !child.visible || !child.touchable ? null
                    : child is GComponent com ? com.HitTest(cx, cy)
                    : cx >= 0 && cy >= 0 && cx < child.width && cy < child.height ? child : null;
                if (hit != null)
                {
                    return hit;
                }
            }
            return null;
        }
    }
}

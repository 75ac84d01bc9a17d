// Stands in for FairyGUI's GObject: name, id, position, size, visibility, alpha, touchable, parent, the as*
// casts, text, onClick, displayObject and RemoveFromParent.
// Leaves out: Dispose, rotation, scale, pivot, relations, gears, drag and drop, tooltips, other events, filters,
// blend modes, sorting order and every rendering detail.
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    public class GObject
    {
        private float _alpha = 1;
        private DisplayObject _displayObject;
        private EventListener _onClick;

        public string id;
        public string name = string.Empty;
        public bool touchable { get; set; } = true;
        public bool visible { get; set; } = true;

        // The package this object was built from; component children are looked up in it.
        internal UIPackage package;

        public GComponent parent { get; internal set; }

        public float x { get; set; }

        public float y { get; set; }

        public float width { get; private set; }

        public float height { get; private set; }

        /// <summary>
        /// x and y as a vector; z is always 0 here.
        /// </summary>
        public Vector3 position
        {
            get => new Vector3(x, y, 0);
            set => SetXY(value.x, value.y);
        }

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }

        public virtual string text
        {
            get => null;
            set { }
        }

        /// <summary>
        /// True while the object is in GRoot's tree.
        /// </summary>
        public bool onStage
        {
            get
            {
                GObject top = this;
                while (top.parent != null)
                {
                    top = top.parent;
                }
                return top is GRoot && GRoot.current == top;
            }
        }

        public DisplayObject displayObject => _displayObject ??= new DisplayObject(this);

        public EventListener onClick => _onClick ??= new EventListener();

        public GComponent asCom => this as GComponent;

        public GTextField asTextField => this as GTextField;

        public GLoader asLoader => this as GLoader;

        public GImage asImage => this as GImage;

        public GButton asButton => this as GButton;

        public GProgressBar asProgress => this as GProgressBar;

        public void SetXY(float xv, float yv)
        {
            x = xv;
            y = yv;
        }

        public void SetSize(float wv, float hv)
        {
            width = wv;
            height = hv;
        }

        public void RemoveFromParent() => parent?.RemoveChild(this);

        /// <summary>
        /// Applies the attributes of this object's element in its parent's displayList.
        /// </summary>
        internal virtual void SetupFromXML(XML xml)
        {
            id = xml.GetAttribute("id", id);
            name = xml.GetAttribute("name", name);
            float[] xy = xml.GetAttributeFloats("xy");
            if (xy != null)
            {
                SetXY(xy[0], xy[1]);
            }
            float[] size = xml.GetAttributeFloats("size");
            if (size != null)
            {
                SetSize(size[0], size[1]);
            }
            touchable = xml.GetAttributeBool("touchable", true);
        }

        // Called when the object joins or leaves GRoot's tree.
        internal virtual void NotifyStage(bool added)
        {
        }
    }
}

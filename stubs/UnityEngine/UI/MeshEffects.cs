// Stands in for UGUI's mesh effect chain as GraphicOutline uses it: UIBehaviour.IsActive, Graphic (an empty base),
// BaseMeshEffect.ModifyMesh, Shadow's effectColor/effectDistance and ApplyShadowZeroAlloc, a
// VertexHelper holding a triangle stream, and UIVertex (position and color).
// Leaves out drawing and mesh rebuilds (nothing calls ModifyMesh by itself; the caller plays Graphic's part),
// Graphic's members, Shadow's own single-copy ModifyMesh (Shadow is abstract here) and useGraphicAlpha (always on),
// indexed vertices, normals, tangents and UVs.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public abstract class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color _effectColor = new Color(0, 0, 0, 0.5f);
        [SerializeField] private Vector2 _effectDistance = new Vector2(1, -1);

        public Color effectColor
        {
            get => _effectColor;
            set => _effectColor = value;
        }

        public Vector2 effectDistance
        {
            get => _effectDistance;
            set => _effectDistance = value;
        }

        // Appends an unshifted copy of verts[start, end) and turns the block itself into the shadow: moved by (x, y)
        // and painted color (its alpha scaled by the vertex's own).
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                var vt = verts[i];
                verts.Add(vt);
                var shadowColor = color;
                shadowColor.a = (byte)(shadowColor.a * vt.color.a / 255);

                vt.position += new Vector3(x, y, 0);
                vt.color = shadowColor;
                verts[i] = vt;
            }
        }
    }

    /// <summary>
    /// The mesh under construction, as a stream of triangles (three vertices each).
    /// </summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> _stream = new List<UIVertex>();

        public void Clear() => _stream.Clear();

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(_stream);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts) => _stream.AddRange(verts);
    }
}

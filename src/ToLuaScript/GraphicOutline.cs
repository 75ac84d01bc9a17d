/*
 * Outline effect for UI graphics built on Unity's Shadow. ModifyMesh copies the graphic's
 * triangles eight times, each shifted in one of eight directions and tinted with effectColor, and
 * places them under the original. A pooled list holds the vertex stream, so each rebuild reuses a
 * list instead of creating one.
 */
using System.Collections.Generic;

namespace ToLuaScript
{
    using UnityEngine;

    internal static class ListPool<T>
    {
        private static readonly ObjectPool<List<T>> listPool = new ObjectPool<List<T>>(null, l => l.Clear());
        public static List<T> Get() => listPool.Get();
        public static void Release(List<T> toRelease) => listPool.Release(toRelease);
    }

    [AddComponentMenu("UI/Effects/Graphic Outline")]
    [RequireComponent(typeof(UnityEngine.UI.Graphic))]
    public class GraphicOutline : UnityEngine.UI.Shadow
    {
        [SerializeField, Tooltip("斜角系数")] private float bevelAngleCoefficient = 0.7071f;

        public override void ModifyMesh(UnityEngine.UI.VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }

            if (effectDistance.x == 0 && effectDistance.y == 0)
            {
                return;
            }

            var verts = ListPool<UIVertex>.Get();

            vh.GetUIVertexStream(verts);

            // The original plus eight copies means 100 vertices need room for 900.
            int neededCpacity = verts.Count * 9;
            if (verts.Capacity < neededCpacity)
                verts.Capacity = neededCpacity;

            //first copy
            var start = 0;
            var end = verts.Count;
            // ApplyShadowZeroAlloc turns the range into the offset, tinted copy and appends the
            // untouched vertices at the end. The next pass takes that appended range, so the plain
            // geometry ends up last and draws on top.
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);

            //second
            start = end;
            end = verts.Count;
            // Axis-aligned copies are scaled by the coefficient, while diagonal ones use the full
            // distance; a distance of (2,2) gives side offsets of about 1.41.
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x * bevelAngleCoefficient,
                0);

            //third copy
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x,
                -effectDistance.y);

            //forth copy
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, 0,
                effectDistance.y * bevelAngleCoefficient);

            //fifth copy
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x,
                effectDistance.y);

            //sixth copy
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x * bevelAngleCoefficient,
                0);

            //seventh copy
            start = end;
            end = verts.Count;
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x,
                -effectDistance.y);

            //eighth copy
            start = end;
            _ = verts.Count;
            ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, 0,
                -effectDistance.y * bevelAngleCoefficient);

            // Replaces the mesh with the expanded stream, then returns the list to the pool.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
            ListPool<UIVertex>.Release(verts);
        }
    }
}

// Stands in for the 2D physics components and the values they report: Collider2D (isTrigger, offset; enabled from
// Behaviour), CircleCollider2D (radius), BoxCollider2D (size), Rigidbody2D (velocity, isKinematic), Collision2D,
// ContactPoint2D, RaycastHit2D and LayerMask (value, NameToLayer over a fixed table of the project's layers, -1 for
// an unknown name). Shapes follow their transforms (world position, rotation about z, lossy scale) at every use;
// the simulation and queries are in Physics2D.cs.
// Leaves out polygon/edge/capsule colliders, edge radius, physics materials, mass, drag, gravity, forces, body
// types, attachedRigidbody, bounds, Collision2D.GetContact, RaycastHit2D's transform and bool conversion and every
// member the game doesn't call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        protected Collider2D()
        {
            Physics2D.Register(this);
        }

        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        // Takes part in contacts and queries: enabled, on a live scene object.
        internal bool Active => Alive(this) && _gameObject is not null && enabled && _gameObject.Live;

        // The nearest Rigidbody2D on this object or above it, which moves the collider.
        internal Rigidbody2D Body
        {
            get
            {
                for (var t = transform; t is not null; t = t._parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body is not null)
                    {
                        return body;
                    }
                }

                return null;
            }
        }

        internal abstract Shape Shape { get; }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape Shape
        {
            get
            {
                var s = transform.lossyScale;
                var r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                return new Shape(transform.TransformPoint(offset), new Vector2(1, 0), Vector2.zero, r);
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        // The half-size vectors are carried through the transform, so rotation and scale of any parent apply.
        internal override Shape Shape
        {
            get
            {
                Vector2 c = transform.TransformPoint(offset);
                Vector2 u = (Vector2)transform.TransformPoint(offset + new Vector2(size.x * 0.5f, 0)) - c;
                Vector2 v = (Vector2)transform.TransformPoint(offset + new Vector2(0, size.y * 0.5f)) - c;
                var axis = u.magnitude > 1e-6f ? u.normalized : new Vector2(1, 0);
                return new Shape(c, axis, new Vector2(u.magnitude, v.magnitude), 0);
            }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public Rigidbody2D()
        {
            Physics2D.Register(this);
        }

        public Vector2 velocity { get; set; }

        public bool isKinematic { get; set; }

        internal bool Active => Alive(this) && _gameObject is not null && _gameObject.Live;
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other, ContactPoint2D contact)
        {
            collider = other;
            contacts = new[] { contact };
        }

        // The other side: its collider and object.
        public Collider2D collider { get; }

        public GameObject gameObject => collider.gameObject;

        public ContactPoint2D[] contacts { get; }
    }

    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider)
        {
            this.point = point;
            this.normal = normal;
            this.collider = collider;
        }

        // On the other collider's surface.
        public Vector2 point { get; }

        // The other surface's normal, pointing at the object that receives the message.
        public Vector2 normal { get; }

        // The other (incoming) collider.
        public Collider2D collider { get; }
    }

    // All zero for a miss: collider null, point and normal (0,0).
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }

        public Vector2 normal { get; set; }

        public float distance { get; internal set; }

        // The circle's centre at the hit.
        public Vector2 centroid { get; internal set; }

        public Collider2D collider { get; internal set; }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Wall", 8 }, { "Sword", 9 }, { "Monster", 10 }, { "Prop", 11 }, { "Hero", 12 }, { "Recycle", 13 }
        };

        public int value { get; set; }

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        public static int NameToLayer(string layerName) => _layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    // A collider's world shape as a rounded box: the points within Radius of a box (Center, unit axes, Half
    // extents). A circle is a box of no extent; a box has no radius.
    internal readonly struct Shape
    {
        public readonly Vector2 Center;
        public readonly Vector2 AxisX;
        public readonly Vector2 AxisY;
        public readonly Vector2 Half;
        public readonly float Radius;

        public Shape(Vector2 center, Vector2 axisX, Vector2 half, float radius)
        {
            Center = center;
            AxisX = axisX;
            AxisY = new Vector2(-axisX.y, axisX.x);
            Half = half;
            Radius = radius;
        }

        public bool IsCircle => Half.x == 0 && Half.y == 0;

        public float Bound => Half.magnitude + Radius;

        public float Size => Radius + Math.Min(Half.x, Half.y);

        // Signed distance from p to the surface (negative inside) and the outward normal there.
        public float Distance(Vector2 p, out Vector2 normal)
        {
            var d = p - Center;
            float lx = Vector2.Dot(d, AxisX), ly = Vector2.Dot(d, AxisY);
            float ox = Math.Abs(lx) - Half.x, oy = Math.Abs(ly) - Half.y;
            if (ox > 0 || oy > 0)
            {
                var q = Center + AxisX * Math.Clamp(lx, -Half.x, Half.x) + AxisY * Math.Clamp(ly, -Half.y, Half.y);
                var e = p - q;
                float len = e.magnitude;
                normal = e * (1f / len);
                return len - Radius;
            }

            normal = ox > oy ? AxisX * (lx < 0 ? -1 : 1) : AxisY * (ly < 0 ? -1 : 1);
            return Math.Max(ox, oy) - Radius;
        }
    }
}

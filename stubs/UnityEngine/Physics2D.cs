// Stands in for UnityEngine.Physics2D: the step after each FixedUpdate (dynamic bodies move by velocity, sub-stepped
// so a fast body cannot pass a wall; Enter messages for contacts and triggers) and the queries CircleCast,
// CircleCastNonAlloc and OverlapCircle. Also the one 3D query: Physics.Raycast against BoxColliders (size only, no
// center), with Ray and RaycastHit (point only).
// Rules: a dynamic body (non-kinematic Rigidbody2D) that starts touching a non-trigger collider of another body or
// of no body gets OnCollisionEnter2D on both sides, is pushed out and loses its velocity into the surface; any
// started overlap involving a trigger where at least one side has a Rigidbody2D (kinematic too) raises
// OnTriggerEnter2D on both sides. Enter fires once per touch (state kept per pair). All layers collide unless
// IgnoreLayerCollision (host side) says otherwise. Queries hit triggers; CircleCast skips shapes the circle starts
// in or touches; CircleCastNonAlloc reports every shape overlapping the start circle at distance 0.
// Leaves out Stay/Exit messages, restitution, friction, rotation, body-vs-body momentum (only the moving body is
// pushed), Raycast/Linecast/Overlap*All/BoxCast, contact filters, un-ignoring layers, the 3D Collider base and the
// 3D simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        private const float Skin = 0.001f;
        private const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly List<Collider2D> _colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> _bodies = new List<Rigidbody2D>();
        private static readonly List<Collider2D> _live = new List<Collider2D>();
        private static readonly int[] _ignored = new int[32];
        private static HashSet<long> _contacts = new HashSet<long>();
        private static HashSet<long> _triggers = new HashSet<long>();
        private static Shape[] _shapes = new Shape[0];
        private static Rigidbody2D[] _owners = new Rigidbody2D[0];

        static Physics2D()
        {
            Host.PhysicsStep += Step;
            Host.Resetting += () =>
            {
                _colliders.Clear();
                _bodies.Clear();
                _contacts.Clear();
                _triggers.Clear();
                Array.Clear(_ignored);
            };
        }

        /// <summary>Host side (the project's layer collision matrix): no contacts or triggers between the layers.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            _ignored[layer1] |= 1 << layer2;
            _ignored[layer2] |= 1 << layer1;
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var best = default(RaycastHit2D);
            foreach (var c in Query(layerMask))
            {
                var shape = c.Shape;
                if (shape.Distance(origin, out _) > radius + Skin && Sweep(shape, origin, radius, direction.normalized, distance, out var hit)
                    && (best.collider is null || hit.distance < best.distance))
                {
                    hit.collider = c;
                    best = hit;
                }
            }

            return best;
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results,
            float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var c in Query(layerMask))
            {
                var shape = c.Shape;
                float d = shape.Distance(origin, out var normal);
                if (d <= radius)
                {
                    hits.Add(new RaycastHit2D { point = origin - normal * d, normal = normal, centroid = origin, collider = c });
                }
                else if (Sweep(shape, origin, radius, direction.normalized, distance, out var hit))
                {
                    hit.collider = c;
                    hits.Add(hit);
                }
            }

            int n = 0;
            foreach (var hit in hits.OrderBy(h => h.distance).Take(results.Length))
            {
                results[n++] = hit;
            }

            return n;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            return Query(layerMask).FirstOrDefault(c => c.Shape.Distance(point, out _) <= radius);
        }

        internal static void Register(Collider2D collider) => _colliders.Add(collider);

        internal static void Register(Rigidbody2D body) => _bodies.Add(body);

        private static IEnumerable<Collider2D> Query(int layerMask)
        {
            return _colliders.ToArray().Where(c => c.Active && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        // The circle (origin, radius) moving along the unit dir up to distance, against a shape it starts outside:
        // a ray against the shape grown by radius, its box part by slabs and its corners as circles.
        private static bool Sweep(in Shape s, Vector2 origin, float radius, Vector2 dir, float distance, out RaycastHit2D hit)
        {
            hit = default;
            float r = s.Radius + radius;
            var d = origin - s.Center;
            var o = new Vector2(Vector2.Dot(d, s.AxisX), Vector2.Dot(d, s.AxisY));
            var v = new Vector2(Vector2.Dot(dir, s.AxisX), Vector2.Dot(dir, s.AxisY));
            if (v.sqrMagnitude < 1e-12f)
            {
                return false;
            }

            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            var n = Vector2.zero;
            for (int k = 0; k < 2; k++)
            {
                float ok = k == 0 ? o.x : o.y, vk = k == 0 ? v.x : v.y, e = (k == 0 ? s.Half.x : s.Half.y) + r;
                if (Math.Abs(vk) < 1e-9f)
                {
                    if (Math.Abs(ok) > e)
                    {
                        return false;
                    }

                    continue;
                }

                float near = (vk > 0 ? -e - ok : e - ok) / vk, far = (vk > 0 ? e - ok : -e - ok) / vk;
                if (near > enter)
                {
                    enter = near;
                    n = k == 0 ? new Vector2(vk > 0 ? -1 : 1, 0) : new Vector2(0, vk > 0 ? -1 : 1);
                }

                exit = Math.Min(exit, far);
            }

            if (enter > exit || exit < 0)
            {
                return false;
            }

            float t = Math.Max(enter, 0);
            var p = o + v * t;
            if (Math.Abs(p.x) > s.Half.x && Math.Abs(p.y) > s.Half.y)
            {
                // In a corner region: hit the corner's circle or nothing.
                var corner = new Vector2(p.x < 0 ? -s.Half.x : s.Half.x, p.y < 0 ? -s.Half.y : s.Half.y);
                var oc = o - corner;
                float b = Vector2.Dot(oc, v), disc = b * b - (oc.sqrMagnitude - r * r);
                if (disc < 0)
                {
                    return false;
                }

                t = -b - (float)Math.Sqrt(disc);
                if (t < 0)
                {
                    return false;
                }

                n = (o + v * t - corner).normalized;
            }

            if (t > distance)
            {
                return false;
            }

            var normal = s.AxisX * n.x + s.AxisY * n.y;
            var centroid = origin + dir * t;
            hit = new RaycastHit2D { point = centroid - normal * radius, normal = normal, centroid = centroid, distance = t };
            return true;
        }

        // Whether two shapes touch (within skin); normal points from b at a, point lies on b's surface.
        private static bool Touch(in Shape a, in Shape b, float skin, out Vector2 normal, out float depth, out Vector2 point)
        {
            normal = point = Vector2.zero;
            depth = -1;
            if ((a.Center - b.Center).magnitude > a.Bound + b.Bound + skin)
            {
                return false;
            }

            if (a.IsCircle)
            {
                float d = b.Distance(a.Center, out normal);
                depth = a.Radius - d;
                point = a.Center - normal * d;
            }
            else if (b.IsCircle)
            {
                float d = a.Distance(b.Center, out var n);
                depth = b.Radius - d;
                normal = n * -1;
                point = b.Center - n * b.Radius;
            }
            else
            {
                // Two boxes: separating axes; the contact point is b's closest point to a's centre.
                depth = float.MaxValue;
                var between = a.Center - b.Center;
                foreach (var axis in new[] { a.AxisX, a.AxisY, b.AxisX, b.AxisY })
                {
                    float reach = Reach(a, axis) + Reach(b, axis), along = Vector2.Dot(between, axis);
                    if (reach - Math.Abs(along) < depth)
                    {
                        depth = reach - Math.Abs(along);
                        normal = along < 0 ? axis * -1 : axis;
                    }
                }

                float d = b.Distance(a.Center, out var n);
                point = a.Center - n * d;
            }

            return depth > -skin;
        }

        private static float Reach(in Shape s, Vector2 axis)
        {
            return s.Half.x * Math.Abs(Vector2.Dot(s.AxisX, axis)) + s.Half.y * Math.Abs(Vector2.Dot(s.AxisY, axis)) + s.Radius;
        }

        private static void Step()
        {
            _colliders.RemoveAll(c => !Object.Alive(c));
            _bodies.RemoveAll(b => !Object.Alive(b));
            _live.Clear();
            _live.AddRange(_colliders.Where(c => c.Active));
            if (_shapes.Length < _live.Count)
            {
                _shapes = new Shape[_live.Count * 2];
                _owners = new Rigidbody2D[_live.Count * 2];
            }

            for (int i = 0; i < _live.Count; i++)
            {
                _shapes[i] = _live[i].Shape;
                _owners[i] = _live[i].Body;
            }

            var contacts = new HashSet<long>();
            var triggers = new HashSet<long>();
            float dt = Time.fixedDeltaTime;
            foreach (var body in _bodies.ToArray())
            {
                if (body.Active && !body.isKinematic)
                {
                    Move(body, dt, contacts, triggers);
                }
            }

            for (int i = 0; i < _live.Count; i++)
            {
                for (int j = 0; j < _live.Count && _owners[i] is not null; j++)
                {
                    Collider2D a = _live[i], b = _live[j];
                    if (_owners[j] != _owners[i] && (a.isTrigger || b.isTrigger) && Collides(a, b)
                        && Touch(_shapes[i], _shapes[j], 0, out _, out float depth, out _) && depth > 0)
                    {
                        Enter(a, b, triggers);
                    }
                }
            }

            _contacts = contacts;
            _triggers = triggers;
        }

        private static void Move(Rigidbody2D body, float dt, HashSet<long> contacts, HashSet<long> triggers)
        {
            var own = new List<int>();
            float size = float.MaxValue;
            for (int i = 0; i < _live.Count; i++)
            {
                if (_owners[i] == body)
                {
                    own.Add(i);
                    size = Math.Min(size, _shapes[i].Size);
                }
            }

            float reach = body.velocity.magnitude * dt;
            int steps = own.Count == 0 ? 1 : Math.Clamp((int)Math.Ceiling(reach / Math.Max(size * 0.5f, 0.005f)), 1, 1000);
            for (int step = 0; step < steps && body.Active && !body.isKinematic; step++)
            {
                var move = body.velocity * (dt / steps);
                body.transform.position += (Vector3)move;
                foreach (int i in own)
                {
                    var c = _live[i];
                    _shapes[i] = c.Shape;
                    for (int j = 0; j < _live.Count && c.Active && body.Active && !body.isKinematic; j++)
                    {
                        var o = _live[j];
                        if (_owners[j] == body || !Collides(c, o) || !Touch(_shapes[i], _shapes[j], Skin, out var n, out float depth, out var point)
                            || !o.Active)
                        {
                            continue;
                        }

                        if (c.isTrigger || o.isTrigger)
                        {
                            if (depth > 0)
                            {
                                Enter(c, o, triggers);
                            }

                            continue;
                        }

                        if (depth > 0)
                        {
                            // A circle that came in from outside goes back to where it first touched; else pushed out.
                            var back = _shapes[i].Center - move;
                            if (_shapes[i].IsCircle && _shapes[j].Distance(back, out _) > _shapes[i].Radius
                                && Sweep(_shapes[j], back, _shapes[i].Radius, move.normalized, move.magnitude + Skin, out var first))
                            {
                                body.transform.position += (Vector3)(first.centroid - _shapes[i].Center);
                                n = first.normal;
                                point = first.point;
                            }
                            else
                            {
                                body.transform.position += (Vector3)(n * depth);
                            }

                            float into = Vector2.Dot(body.velocity, n);
                            if (into < 0)
                            {
                                body.velocity -= n * into;
                            }

                            _shapes[i] = c.Shape;
                        }

                        if (contacts.Add(Key(c, o)) && !_contacts.Contains(Key(c, o)))
                        {
                            Send(c, "OnCollisionEnter2D", new Collision2D(o, new ContactPoint2D(point, n, o)));
                            Send(o, "OnCollisionEnter2D", new Collision2D(c, new ContactPoint2D(point, n * -1, c)));
                        }
                    }
                }
            }

            foreach (int i in own)
            {
                _shapes[i] = _live[i].Shape;
            }
        }

        private static void Enter(Collider2D a, Collider2D b, HashSet<long> triggers)
        {
            if (triggers.Add(Key(a, b)) && !_triggers.Contains(Key(a, b)) && a.Active && b.Active)
            {
                Send(a, "OnTriggerEnter2D", b);
                Send(b, "OnTriggerEnter2D", a);
            }
        }

        // To the collider's object, and to its body's object when that is another one.
        private static void Send(Collider2D c, string message, object arg)
        {
            Host.Send(c.gameObject, message, arg);
            var body = c.Body;
            if (body is not null && body.gameObject != c.gameObject)
            {
                Host.Send(body.gameObject, message, arg);
            }
        }

        private static bool Collides(Collider2D a, Collider2D b) => (_ignored[a.gameObject.layer] & (1 << b.gameObject.layer)) == 0;

        private static long Key(Collider2D a, Collider2D b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }
    }

    public static class Physics
    {
        private static readonly List<BoxCollider> _colliders = new List<BoxCollider>();

        public static bool autoSimulation { get; set; } = true;

        // Against BoxColliders on live objects in the mask; a ray starting inside a box doesn't hit it.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            _colliders.RemoveAll(c => !Object.Alive(c));
            foreach (var box in _colliders)
            {
                if (box.gameObject.Live && (layerMask & (1 << box.gameObject.layer)) != 0
                    && box.Hit(ray, out float t) && t <= maxDistance && t < nearest)
                {
                    nearest = t;
                    hitInfo = new RaycastHit { point = ray.GetPoint(t) };
                }
            }

            return nearest < float.PositiveInfinity;
        }

        internal static void Register(BoxCollider collider) => _colliders.Add(collider);
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction { get; set; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    public sealed class BoxCollider : Component
    {
        public BoxCollider()
        {
            Physics.Register(this);
        }

        public Vector3 size { get; set; } = Vector3.one;

        // Slabs in the transform's frame, where the box is axis-aligned; t is in world units along the ray.
        internal bool Hit(Ray ray, out float t)
        {
            var o = transform.InverseTransformPoint(ray.origin);
            var d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
            float[] half = { size.x * 0.5f, size.y * 0.5f, size.z * 0.5f };
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int k = 0; k < 3; k++)
            {
                if (Math.Abs(ds[k]) < 1e-9f)
                {
                    if (Math.Abs(os[k]) > half[k])
                    {
                        enter = float.PositiveInfinity;
                    }

                    continue;
                }

                float t1 = (-half[k] - os[k]) / ds[k], t2 = (half[k] - os[k]) / ds[k];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }

            t = enter;
            return enter <= exit && enter >= 0;
        }
    }
}

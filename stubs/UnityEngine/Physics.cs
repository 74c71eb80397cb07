// Stand-in for Unity's physics (queries, the fixed-step simulation, trigger and collision messages): written from what the game's scripts call; plain, see DESIGN.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }

    public struct LayerMask
    {
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int v) { return new LayerMask { mask = v }; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform
        {
            get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; internal set; }
        public Vector3 impulse { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        const float Slop = 0.001f;          // overlaps thinner than this are resting contact, not penetration
        const float ContactOffset = 0.01f;  // solid colliders this close count as touching (Unity's default)

        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

        static Physics() { Engine.Resetting += Reset; Hook(); }
        static void Hook() { Engine.FixedStep -= Simulate; Engine.FixedStep += Simulate; }
        static void Reset()
        {
            colliders.Clear(); bodies.Clear(); ignored.Clear(); contacts.Clear();
            gravity = new Vector3(0f, -9.81f, 0f); queriesHitTriggers = true;
            Hook();
        }
        internal static void Register(Collider c) { colliders.Add(c); }
        internal static void Register(Rigidbody rb) { bodies.Add(rb); }

        static (int, int) Key(Collider a, Collider b) { return a.id < b.id ? (a.id, b.id) : (b.id, a.id); }
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
        }

        // ---- queries ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return First(Cast(new[] { origin }, 0f, null, direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(new[] { origin }, 0f, null, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray(); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction); }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Linecast(start, end, out RaycastHit hit, layerMask, queryTriggerInteraction); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction); }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return First(Cast(new[] { origin }, radius, null, direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo); }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(new[] { origin }, radius, null, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray(); }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return BoxCast(center, halfExtents, direction, out RaycastHit hit, orientation, maxDistance, layerMask, queryTriggerInteraction); }
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return First(Cast(new[] { center }, 0f, PhysicsShape.Box(Vector3.zero, orientation, halfExtents), direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo); }
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(new[] { center }, 0f, PhysicsShape.Box(Vector3.zero, orientation, halfExtents), direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray(); }

        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Cast(CapsuleStarts(point1, point2, radius), radius, null, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray(); }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Overlapping(PhysicsShape.Round(position, position, radius), layerMask, queryTriggerInteraction).ToArray(); }
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Overlapping(PhysicsShape.Box(center, orientation, halfExtents), layerMask, queryTriggerInteraction).Any(); }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { return Overlapping(PhysicsShape.Round(start, end, radius), layerMask, queryTriggerInteraction).Any(); }

        static bool First(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        // A capsule is swept as spheres from points along its segment, at most a radius apart.
        static Vector3[] CapsuleStarts(Vector3 a, Vector3 b, float radius)
        {
            int n = Mathf.Clamp(Mathf.CeilToInt((b - a).magnitude / Mathf.Max(radius, 0.01f)) + 1, 2, 16);
            return Enumerable.Range(0, n).Select(i => Vector3.Lerp(a, b, i / (n - 1f))).ToArray();
        }

        // The colliders a query may hit: active, enabled, in the mask, triggers as asked.
        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider c = colliders[i];
                if (c.go != null && (mask & (1 << c.go.layer)) != 0 && (triggers || !c.isTrigger) && c.Active) yield return c;
            }
        }

        static IEnumerable<Collider> Overlapping(PhysicsShape shape, int mask, QueryTriggerInteraction q)
        {
            return Candidates(mask, q).Where(c => PhysicsShape.Overlap(shape, c.GetShape(), 0f));
        }

        // Sweeps a point (a ray), a sphere (radius), a box (box, centred at zero) or a capsule (several starts)
        // along a direction. A collider the swept shape starts in is skipped, but the *All sweeps (not rays)
        // report it at distance 0 with the point zero, as Unity does. Hits are sorted by distance.
        static List<RaycastHit> Cast(Vector3[] starts, float radius, PhysicsShape? box, Vector3 direction, float maxDistance, int mask, QueryTriggerInteraction q, bool all)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0f) return hits;
            bool isRay = radius == 0f && box == null;
            foreach (Collider c in Candidates(mask, q))
            {
                PhysicsShape s = c.GetShape();
                bool inside = false, found = false;
                float best = float.MaxValue; Vector3 normal = Vector3.zero, from = Vector3.zero;
                foreach (Vector3 o in starts)
                {
                    if (!s.Sweep(o, d, radius, box, out float t, out Vector3 n, out bool ins)) continue;
                    if (ins) { inside = true; break; }
                    if (t <= maxDistance && t < best) { found = true; best = t; normal = n; from = o; }
                }
                if (inside)
                {
                    if (all && !isRay) hits.Add(new RaycastHit { collider = c, normal = -d });
                }
                else if (found)
                {
                    Vector3 at = from + d * best;
                    hits.Add(new RaycastHit { collider = c, distance = best, normal = normal, point = isRay ? at : s.Closest(at) });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // The world bounds of a body's solid colliders (null if it has none).
        internal static Bounds? BodyBounds(Rigidbody rb)
        {
            Bounds? all = null;
            foreach (Collider c in colliders)
            {
                if (!c.Active || c.isTrigger || !c.transform.IsChildOf(rb.transform) || c.attachedRigidbody != rb) continue;
                Bounds b = c.bounds;
                if (all.HasValue) b.Encapsulate(all.Value);
                all = b;
            }
            return all;
        }

        // ---- the fixed step ----
        class Entry
        {
            public Collider c; public Rigidbody rb; public PhysicsShape shape; public Bounds bounds;
            public Vector3 lo, hi;   // bounds.min and max
            public void Set(PhysicsShape s) { shape = s; bounds = s.Bounds(); lo = bounds.min; hi = bounds.max; }
            public bool Dynamic { get { return rb != null && !rb.isKinematic; } }
        }
        class Contact
        {
            public Collider a, b; public Rigidbody ra, rb; public bool trigger;
            public Vector3 point, normal;   // normal points from b to a
        }

        static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(b => b.destroyed);
            foreach (Rigidbody rb in bodies.ToArray()) if (rb.Simulated) rb.Integrate(dt);

            var entries = new List<Entry>();
            foreach (Collider c in colliders.ToArray())
                if (c.Active)
                {
                    var e = new Entry { c = c, rb = c.attachedRigidbody };
                    e.Set(c.GetShape());
                    entries.Add(e);
                }
            var statics = entries.Where(e => !e.c.isTrigger && !e.Dynamic).ToList();
            var wheels = new List<Entry>();
            foreach (WheelCollider w in colliders.OfType<WheelCollider>())
                if (w.Rolling) { var e = new Entry { c = w, rb = w.attachedRigidbody }; e.Set(w.GetShape()); wheels.Add(e); }
            foreach (var body in entries.Where(e => e.Dynamic && !e.c.isTrigger && e.rb.Simulated).Concat(wheels).GroupBy(e => e.rb))
                PushOut(body.Key, body.ToList(), statics);
            Roll(wheels, dt);
            UpdateContacts(entries);
        }

        // The wheels on the ground (a ray from the centre down by the radius meets a solid collider of
        // another body) drive, brake and grip.
        static void Roll(List<Entry> wheels, float dt)
        {
            var ground = new List<(WheelCollider w, Vector3 n)>();
            foreach (Entry e in wheels)
            {
                WheelCollider w = (WheelCollider)e.c;
                Vector3 down = -w.transform.up, o = e.shape.a;
                float best = e.shape.r + ContactOffset; Vector3 n = Vector3.zero;
                foreach (Collider c in Candidates(AllLayers, QueryTriggerInteraction.Ignore))
                    if (!OneBody(e.rb, c.attachedRigidbody)
                        && c.GetShape().Sweep(o, down, 0f, null, out float t, out Vector3 normal, out bool inside) && !inside && t <= best)
                    { best = t; n = normal; }
                if (n != Vector3.zero) ground.Add((w, n));
            }
            var pushes = new List<(Rigidbody, Vector3, Vector3, Vector3)>();
            foreach (var (w, n) in ground)
            {
                Rigidbody rb = w.attachedRigidbody;
                Vector3 push = w.Grip(rb, n, ground.Count(g => g.w.attachedRigidbody == rb), dt, out Vector3 r);
                pushes.Add((rb, push, r, n));
            }
            foreach (var (rb, push, r, n) in pushes) rb.PushAt(push, r, n);
        }

        static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static Vector3 Add(Vector3 v, int i, float f) { if (i == 0) v.x += f; else if (i == 1) v.y += f; else v.z += f; return v; }
        // Contact friction: the two colliders' materials averaged (the engine's default combine); a
        // collider without one has the default material's 0.6. A wheel has its own grip instead, and a
        // sphere rolls.
        static float Friction(Collider a, Collider b, bool still)
        {
            if (a is WheelCollider || b is WheelCollider || a is SphereCollider || b is SphereCollider) return 0f;
            PhysicMaterial ma = a.material ?? a.sharedMaterial, mb = b.material ?? b.sharedMaterial;
            return ((ma == null ? 0.6f : still ? ma.staticFriction : ma.dynamicFriction) + (mb == null ? 0.6f : still ? mb.staticFriction : mb.dynamicFriction)) * 0.5f;
        }

        // Moves a body out of the static colliders (no rigidbody, or kinematic) its colliders sank into this
        // step, by their boxes in their own orientation (a capsule or sphere by the box around it): the
        // step's move is replayed axis by axis (up/down first) so that a body sliding on a floor is not
        // stopped by the floor's edges; what was already inside goes out along the axis of least
        // penetration. The velocity into the surface is zeroed; where the step's move met it, friction
        // then takes from the velocity along it up to the materials' share of what was taken.
        static void PushOut(Rigidbody rb, List<Entry> mine, List<Entry> allStatics)
        {
            Vector3 move = rb.lastMove, off = -move, fix = Vector3.zero, v = rb.velocity;
            Bounds region = mine[0].bounds;
            foreach (Entry m in mine) { Bounds b = m.bounds; region.Encapsulate(b); b.center -= move; region.Encapsulate(b); }
            Vector3 lo = region.min, hi = region.max;
            List<Entry> statics = allStatics.Where(s => Touching(lo, hi, s.lo, s.hi, Slop) && !OneBody(rb, s.rb)).ToList();
            if (statics.Count == 0) return;
            var stops = new List<(Vector3 n, float speed, List<(Collider, Collider)> pairs)>();
            foreach (int axis in new[] { 1, 0, 2 })
            {
                float step = Get(move, axis);
                off = Add(off, axis, step);
                if (Math.Abs(step) < 1e-7f) continue;
                Vector3 back = PhysicsShape.Unit(axis) * (step > 0 ? -1f : 1f);
                var met = new List<(Collider, Collider)>();
                if (Get(v, axis) * step > 0) stops.Add((back, Math.Abs(Get(v, axis)), met));
                for (int pass = 0; pass < 2; pass++)
                    foreach (Entry m in mine)
                        foreach (Entry s in statics)
                        {
                            float pen = StepDepth(m.shape.Moved(off), s.shape, back);
                            if (pen <= 0f || pen > Math.Abs(step) + Slop || ignored.Contains(Key(m.c, s.c))) continue;
                            if (pass == 0) { met.Add((m.c, s.c)); continue; }
                            off += back * (pen + 1e-5f); fix += back * (pen + 1e-5f);   // a hair clear of the surface
                            if (Get(v, axis) * step > 0) v = Add(v, axis, -Get(v, axis));
                        }
            }
            foreach (Entry m in mine)
                foreach (Entry s in statics)
                {
                    float depth = PhysicsShape.Separation(m.shape.Moved(off), s.shape, Vector3.zero, out Vector3 n, out float pen);
                    if (depth <= Slop || ignored.Contains(Key(m.c, s.c))) continue;
                    // A capsule or sphere goes out along the line from the box to its core, as PhysX
                    // does: against a step's edge below its round end, that is up and back.
                    Vector3 push = n * depth;
                    if (!m.shape.isBox && s.shape.isBox && m.shape.Moved(off).OutOfBox(s.shape, out Vector3 round)) push = round;
                    off += push; fix += push;
                    float into = Vector3.Dot(v, push);
                    if (into < 0f) v -= push * (into / push.sqrMagnitude);
                }
            // The colliders that met a surface together share its push, so their friction is averaged.
            foreach (var (n, speed, pairs) in stops)
            {
                if (pairs.Count == 0) continue;
                Vector3 along = v - n * Vector3.Dot(v, n);
                float slide = along.magnitude;
                if (slide <= pairs.Average(p => Friction(p.Item1, p.Item2, true)) * speed) v -= along;
                else v -= along * (pairs.Average(p => Friction(p.Item1, p.Item2, false)) * speed / slide);
            }
            rb.velocity = v;
            if (fix == Vector3.zero) return;
            rb.transform.position += fix;
            foreach (Entry m in mine) m.Set(m.shape.Moved(fix));
        }

        // How far a shape must go back along the unit axis to leave a static one it sank into on that
        // axis (0 if it did not). A capsule or sphere on a box's edge, pressed more across the axis than
        // along it, is left to the push along its own line (it rides up a step's edge).
        static float StepDepth(PhysicsShape m, PhysicsShape s, Vector3 back)
        {
            if (!m.isBox && s.isBox && m.OutOfBox(s, out Vector3 round))
            {
                float along = Vector3.Dot(round, back);
                bool onAxis = along > 0f && along * along >= round.sqrMagnitude * 0.5f;
                return onAxis ? round.sqrMagnitude / along : 0f;
            }
            return PhysicsShape.Separation(m, s, back, out Vector3 least, out float pen) > Slop ? pen : 0f;
        }

        // Bodies nested in one another (a kinematic hitbox under a player, ragdoll parts) don't collide here:
        // the layer collision matrix that keeps them apart in Unity is not modelled.
        static bool OneBody(Rigidbody a, Rigidbody b)
        {
            return a != null && b != null && (a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform));
        }

        static bool Touching(Vector3 alo, Vector3 ahi, Vector3 blo, Vector3 bhi, float tol)
        {
            return alo.x <= bhi.x + tol && blo.x <= ahi.x + tol && alo.y <= bhi.y + tol && blo.y <= ahi.y + tol
                && alo.z <= bhi.z + tol && blo.z <= ahi.z + tol;
        }

        // Finds the touching pairs (at least one with a rigidbody; solid pairs need a non-kinematic one; solid
        // pairs by their bounds, trigger pairs by their shapes) and sends Enter/Stay/Exit to both sides.
        static void UpdateContacts(List<Entry> entries)
        {
            var now = new Dictionary<(int, int), Contact>();
            List<Entry> sorted = entries.OrderBy(e => e.lo.x).ToList();   // sweep along x
            for (int i = 0; i < sorted.Count; i++)
            {
                Entry x = sorted[i];
                for (int j = i + 1; j < sorted.Count && sorted[j].lo.x <= x.hi.x + ContactOffset; j++)
                {
                    Entry y = sorted[j];
                    if ((x.rb == null && y.rb == null) || (object)x.rb == y.rb) continue;
                    bool trigger = x.c.isTrigger || y.c.isTrigger;
                    if (!trigger && ((!x.Dynamic && !y.Dynamic) || OneBody(x.rb, y.rb))) continue;
                    if (!Touching(x.lo, x.hi, y.lo, y.hi, trigger ? 0f : ContactOffset) || ignored.Contains(Key(x.c, y.c))) continue;
                    if (trigger && !PhysicsShape.Overlap(x.shape, y.shape, 0f)) continue;
                    now[Key(x.c, y.c)] = MakeContact(x, y, trigger);
                }
            }
            var events = new List<(string, Contact)>();
            foreach (var kv in contacts) if (!now.ContainsKey(kv.Key)) events.Add(("Exit", kv.Value));
            foreach (var kv in now) events.Add((contacts.ContainsKey(kv.Key) ? "Stay" : "Enter", kv.Value));
            contacts = now;
            foreach (var (kind, k) in events)
            {
                if (k.a.destroyed || k.b.destroyed) continue;   // as in Unity, a destroyed collider sends no Exit
                if (kind == "Exit" && k.trigger && (!k.a.Active || !k.b.Active)) continue;   // nor one disabled or deactivated in a trigger
                string name = (k.trigger ? "OnTrigger" : "OnCollision") + kind;
                if (k.trigger)
                {
                    Deliver(k.a, k.ra, name, () => k.b);
                    Deliver(k.b, k.rb, name, () => k.a);
                }
                else
                {
                    Deliver(k.a, k.ra, name, () => MakeCollision(k, true));
                    Deliver(k.b, k.rb, name, () => MakeCollision(k, false));
                }
            }
            Engine.RunAfterCallbacks();
        }

        static Contact MakeContact(Entry x, Entry y, bool trigger)
        {
            Bounds a = x.bounds, b = y.bounds;
            Vector3 lo = Vector3.zero, hi = Vector3.zero, n = Vector3.zero;
            int axis = 0; float least = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                lo = Add(lo, i, Math.Max(Get(a.min, i), Get(b.min, i)));
                hi = Add(hi, i, Math.Min(Get(a.max, i), Get(b.max, i)));
                if (Get(hi, i) - Get(lo, i) < least) { least = Get(hi, i) - Get(lo, i); axis = i; }
            }
            n = Add(n, axis, Get(a.center, axis) >= Get(b.center, axis) ? 1f : -1f);
            return new Contact { a = x.c, b = y.c, ra = x.rb, rb = y.rb, trigger = trigger, point = (lo + hi) * 0.5f, normal = n };
        }

        // The collision as seen from one side: the other collider, the velocity of the other relative to
        // this one before the step's resolution, and an impulse of (reduced) mass times the normal speed.
        static Collision MakeCollision(Contact k, bool forA)
        {
            Collider me = forA ? k.a : k.b, other = forA ? k.b : k.a;
            Rigidbody myRb = forA ? k.ra : k.rb, otherRb = forA ? k.rb : k.ra;
            Vector3 n = forA ? k.normal : -k.normal;
            Vector3 rel = Velocity(otherRb) - Velocity(myRb);
            float inv = InverseMass(myRb) + InverseMass(otherRb);
            Vector3 impulse = inv > 0f ? n * (Math.Abs(Vector3.Dot(rel, n)) / inv) : Vector3.zero;
            return new Collision
            {
                collider = other, rigidbody = otherRb, relativeVelocity = rel, impulse = impulse,
                contacts = new[] { new ContactPoint { point = k.point, normal = n, thisCollider = me, otherCollider = other } }
            };
        }
        static Vector3 Velocity(Rigidbody rb) { return rb == null ? Vector3.zero : rb.isKinematic ? rb.velocity : rb.preVelocity; }
        static float InverseMass(Rigidbody rb) { return rb == null || rb.isKinematic ? 0f : 1f / Mathf.Max(rb.mass, 1e-7f); }

        // Calls a message on every script (enabled or not, as Unity does) of the collider's object and of its
        // rigidbody's object, if they are active.
        static void Deliver(Collider c, Rigidbody body, string name, Func<object> arg)
        {
            object value = null;
            foreach (GameObject go in new[] { c.gameObject, body != null ? body.gameObject : null }.Distinct())
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Component comp in go.components.ToArray())
                    if (comp is MonoBehaviour mb && !mb.destroyed && Engine.FindMethod(mb.GetType(), name) != null)
                        Engine.Call(mb, name, value ?? (value = arg()));
            }
        }
    }

    // A shape in world space: an oriented box, or a capsule (a sphere when a == b).
    internal struct PhysicsShape
    {
        public bool isBox;
        public Vector3 center, ax, ay, az, ext;   // box: centre, unit axes, half extents
        public Vector3 a, b; public float r;       // capsule: segment and radius

        public static PhysicsShape Box(Vector3 center, Quaternion rot, Vector3 halfExtents)
        {
            return new PhysicsShape
            {
                isBox = true, center = center, ax = rot * Vector3.right, ay = rot * Vector3.up, az = rot * Vector3.forward,
                ext = new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z))
            };
        }
        public static PhysicsShape Round(Vector3 a, Vector3 b, float r)
        {
            return new PhysicsShape { a = a, b = b, r = Math.Abs(r), center = (a + b) * 0.5f };
        }

        Vector3 Axis(int i) { return i == 0 ? ax : i == 1 ? ay : az; }
        static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        public Bounds Bounds()
        {
            if (isBox) return new Bounds(center, (Abs(ax) * ext.x + Abs(ay) * ext.y + Abs(az) * ext.z) * 2f);
            var bb = new Bounds(a, Vector3.one * (2f * r));
            bb.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
            return bb;
        }

        public PhysicsShape Moved(Vector3 d) { PhysicsShape s = this; s.center += d; s.a += d; s.b += d; return s; }

        static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l2 = ab.sqrMagnitude;
            return l2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
        }

        // The point of the shape nearest to p (p itself if it is inside).
        public Vector3 Closest(Vector3 p)
        {
            if (isBox)
            {
                Vector3 rel = p - center, q = center;
                for (int i = 0; i < 3; i++) q += Axis(i) * Mathf.Clamp(Vector3.Dot(rel, Axis(i)), -Get(ext, i), Get(ext, i));
                return q;
            }
            Vector3 s = OnSegment(a, b, p), d = p - s;
            return d.sqrMagnitude <= r * r ? p : s + d.normalized * r;
        }
        public float Distance(Vector3 p) { return (p - Closest(p)).magnitude; }

        // The box around a capsule, along its axis.
        PhysicsShape BoundingBox()
        {
            if (isBox) return this;
            Vector3 ab = b - a;
            bool upright = Math.Abs(ab.x) < 1e-6f && Math.Abs(ab.z) < 1e-6f;
            Quaternion rot = upright ? Quaternion.identity : Quaternion.FromToRotation(Vector3.up, ab);
            return Box(center, rot, new Vector3(r, ab.magnitude * 0.5f + r, r));
        }

        // The least distance from the shape to a point of the segment p-q (distance to a convex shape is
        // convex along a segment, so a ternary search finds it).
        float MinDistance(Vector3 p, Vector3 q)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40 && (q - p).sqrMagnitude > 1e-12f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (Distance(Vector3.Lerp(p, q, m1)) <= Distance(Vector3.Lerp(p, q, m2))) hi = m2; else lo = m1;
            }
            return Distance(Vector3.Lerp(p, q, (lo + hi) * 0.5f));
        }

        // A capsule or sphere against a box: the push that takes it out (zero if it only touches).
        // False when its core is inside the box, which has no such line.
        public bool OutOfBox(PhysicsShape box, out Vector3 push)
        {
            push = Vector3.zero;
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40 && (b - a).sqrMagnitude > 1e-12f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (box.Distance(Vector3.Lerp(a, b, m1)) <= box.Distance(Vector3.Lerp(a, b, m2))) hi = m2; else lo = m1;
            }
            Vector3 core = Vector3.Lerp(a, b, (lo + hi) * 0.5f), d = core - box.Closest(core);
            float dist = d.magnitude;
            if (dist < 1e-5f) return false;
            if (dist < r - 0.001f) push = d / dist * (r - dist);
            return true;
        }

        public static bool Overlap(PhysicsShape s, PhysicsShape t, float tol)
        {
            Bounds sb = s.Bounds(); sb.extents += Vector3.one * tol;
            if (!sb.Intersects(t.Bounds())) return false;
            if (s.isBox && t.isBox) return BoxesOverlap(s, t, tol);
            if (!t.isBox) return s.MinDistance(t.a, t.b) <= t.r + tol;
            return t.MinDistance(s.a, s.b) <= s.r + tol;
        }

        static List<Vector3> Axes(PhysicsShape s, PhysicsShape t)
        {
            var axes = new List<Vector3>();
            for (int i = 0; i < 3; i++) { axes.Add(s.Axis(i)); axes.Add(t.Axis(i)); }
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) axes.Add(Vector3.Cross(s.Axis(i), t.Axis(j)));
            return axes;
        }

        // Two shapes by their boxes (a capsule by the box around it) and their separating axes: the least
        // overlap (at most 0 when apart) with its axis, pointing from t to s, and how far s must go along
        // the unit vector u to come out of t.
        public static float Separation(PhysicsShape s, PhysicsShape t, Vector3 u, out Vector3 axis, out float along)
        {
            s = s.BoundingBox(); t = t.BoundingBox();
            Vector3 d = t.center - s.center;
            float least = float.MaxValue;
            axis = Vector3.zero; along = float.MaxValue;
            foreach (Vector3 l in Axes(s, t))
            {
                if (l.sqrMagnitude < 1e-6f) continue;
                Vector3 k = l.normalized;
                float reach = 0f, p = Vector3.Dot(d, k), q = Vector3.Dot(u, k);
                for (int i = 0; i < 3; i++) reach += Math.Abs(Vector3.Dot(s.Axis(i), k)) * Get(s.ext, i) + Math.Abs(Vector3.Dot(t.Axis(i), k)) * Get(t.ext, i);
                if (reach - Math.Abs(p) < least) { least = reach - Math.Abs(p); axis = p > 0f ? -k : k; }
                if (Math.Abs(q) > 1e-6f) along = Math.Min(along, (reach + Math.Sign(q) * p) / Math.Abs(q));
            }
            return least;
        }

        // Separating axis test of two oriented boxes.
        static bool BoxesOverlap(PhysicsShape s, PhysicsShape t, float tol)
        {
            List<Vector3> axes = Axes(s, t);
            Vector3 d = t.center - s.center;
            foreach (Vector3 l in axes)
            {
                if (l.sqrMagnitude < 1e-8f) continue;
                float rs = 0f, rt = 0f;
                for (int i = 0; i < 3; i++)
                {
                    rs += Math.Abs(Vector3.Dot(s.Axis(i), l)) * Get(s.ext, i);
                    rt += Math.Abs(Vector3.Dot(t.Axis(i), l)) * Get(t.ext, i);
                }
                if (Math.Abs(Vector3.Dot(d, l)) > rs + rt + tol * l.magnitude) return false;
            }
            return true;
        }

        // Sweeps a point (radius 0), a sphere (radius) or a box (box) from o along the unit direction d
        // against this shape, as a ray against the shape grown by the swept one (a swept box against a
        // capsule meets the capsule's box). inside: the swept shape starts in this one.
        public bool Sweep(Vector3 o, Vector3 d, float radius, PhysicsShape? box, out float t, out Vector3 n, out bool inside)
        {
            if (box.HasValue)
            {
                PhysicsShape target = BoundingBox(), cast = box.Value;
                var g = new float[3];
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++) g[i] += Math.Abs(Vector3.Dot(target.Axis(i), cast.Axis(j))) * Get(cast.ext, j);
                return target.RayBox(new Vector3(g[0], g[1], g[2]), o, d, out t, out n, out inside);
            }
            if (isBox && radius > 0f) return RoundedBox(radius, o, d, out t, out n, out inside);
            if (isBox) return RayBox(Vector3.zero, o, d, out t, out n, out inside);
            return RayRound(r + radius, o, d, out t, out n, out inside);
        }

        // A ray against the box grown by a radius with rounded edges and corners: the first of the three
        // boxes grown along one axis each and the twelve edges grown round.
        bool RoundedBox(float radius, Vector3 o, Vector3 d, out float t, out Vector3 n, out bool inside)
        {
            t = float.MaxValue; n = Vector3.zero;
            inside = Distance(o) < radius;
            if (inside) { t = 0f; return true; }
            for (int i = 0; i < 3; i++)
                if (RayBox(Unit(i) * radius, o, d, out float ti, out Vector3 ni, out bool _) && ti < t) { t = ti; n = ni; }
            for (int i = 0; i < 3; i++)
            {
                Vector3 e = Axis(i) * Get(ext, i), u = Axis((i + 1) % 3) * Get(ext, (i + 1) % 3), w = Axis((i + 2) % 3) * Get(ext, (i + 2) % 3);
                foreach (Vector3 c in new[] { u + w, u - w, -u + w, -u - w })
                    if (Round(center + c - e, center + c + e, 0f).RayRound(radius, o, d, out float ti, out Vector3 ni, out bool _) && ti < t) { t = ti; n = ni; }
            }
            return t < float.MaxValue;
        }
        internal static Vector3 Unit(int i) { return i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward; }

        bool RayBox(Vector3 grow, Vector3 o, Vector3 d, out float t, out Vector3 n, out bool inside)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            t = 0f; n = Vector3.zero; inside = false;
            Vector3 rel = o - center;
            for (int i = 0; i < 3; i++)
            {
                Vector3 u = Axis(i);
                float e = Get(ext, i) + Get(grow, i), p = Vector3.Dot(rel, u), v = Vector3.Dot(d, u);
                if (Math.Abs(v) < 1e-9f) { if (Math.Abs(p) > e) return false; continue; }
                float t1 = (-e - p) / v, t2 = (e - p) / v;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                if (t1 > tmin) { tmin = t1; n = v > 0f ? -u : u; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmax < 0f) return false;
            inside = tmin < 0f;
            t = Math.Max(tmin, 0f);
            return true;
        }

        bool RayRound(float radius, Vector3 o, Vector3 d, out float t, out Vector3 n, out bool inside)
        {
            t = 0f; n = Vector3.zero;
            inside = (o - OnSegment(a, b, o)).sqrMagnitude < radius * radius;
            if (inside) return true;
            float best = float.MaxValue;
            Vector3 normal = Vector3.zero;
            foreach (Vector3 c in new[] { a, b })
            {
                Vector3 m = o - c;
                float bb = Vector3.Dot(m, d), cc = m.sqrMagnitude - radius * radius, disc = bb * bb - cc;
                if (disc < 0f) continue;
                float tt = -bb - Mathf.Sqrt(disc);
                if (tt >= 0f && tt < best) { best = tt; normal = (o + d * tt - c).normalized; }
            }
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = ab / len, m = o - a;
                Vector3 dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
                float A = dp.sqrMagnitude, B = 2f * Vector3.Dot(mp, dp), C = mp.sqrMagnitude - radius * radius;
                float disc = B * B - 4f * A * C;
                if (A > 1e-12f && disc >= 0f)
                {
                    float tt = (-B - Mathf.Sqrt(disc)) / (2f * A), s = Vector3.Dot(m + d * tt, u);
                    if (tt >= 0f && s >= 0f && s <= len && tt < best) { best = tt; normal = (mp + dp * tt).normalized; }
                }
            }
            if (best == float.MaxValue) return false;
            t = best; n = normal;
            return true;
        }
    }
}

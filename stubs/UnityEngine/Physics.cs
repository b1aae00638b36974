// Stand-in for Unity's Physics (UnityEngine): ray and overlap queries against the live box and sphere colliders, and trigger and
// collision-enter messages each frame; no forces or motion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool queriesHitTriggers = true;

        // --- Ray casts ---

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction)) {
                if (!found || hit.distance < hitInfo.distance) {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        /// <summary>Every hit along the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            // Sorting by distance happens in this stub; Unity returns RaycastAll hits in no
            // guaranteed order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 delta = end - start;
            return Raycast(start, delta, out hitInfo, delta.magnitude, layerMask, queryTriggerInteraction);
        }

        // --- Overlaps ---

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var result = new List<Collider>();
            foreach (Collider c in Collider.s_all) {
                if (Accepts(c, layerMask, queryTriggerInteraction) && (c.ClosestPointShape(position) - position).sqrMagnitude <= radius * radius) {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // A live collider on the mask; triggers per the query's rule.
        private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (!c.IsLive || ((1 << c.gameObject.layer) & layerMask) == 0) {
                return false;
            }
            return !c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) {
                return hits;
            }
            Vector3 dir = direction.normalized;
            foreach (Collider c in Collider.s_all) {
                float distance;
                Vector3 normal;
                if (Accepts(c, layerMask, q) && c.RaycastShape(origin, dir, maxDistance, out distance, out normal)) {
                    hits.Add(new RaycastHit { m_Collider = c, point = origin + dir * distance, normal = normal, distance = distance });
                }
            }
            return hits;
        }

        // --- Triggers ---

        // An unordered pair of colliders.
        private struct Pair : IEquatable<Pair>
        {
            public Collider A, B;

            public bool Equals(Pair o)
            {
                return (ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B)) || (ReferenceEquals(A, o.B) && ReferenceEquals(B, o.A));
            }

            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }

            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B); }
        }

        private static HashSet<Pair> s_touching = new HashSet<Pair>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>
        /// Once a frame: OnTriggerEnter for pairs that began to overlap, OnTriggerStay for pairs
        /// still overlapping, OnTriggerExit for pairs that parted (not when either side is
        /// destroyed). A pair needs a trigger and a Rigidbody on at least one side, as in Unity.
        /// </summary>
        internal static void ProcessTriggers()
        {
            Collider.s_all.RemoveAll(c => c.m_destroyed || ReferenceEquals(c.gameObject, null));
            var all = new List<Collider>();
            var bodies = new List<Rigidbody>();
            foreach (Collider c in Collider.s_all) {
                if (c.IsLive) {
                    all.Add(c);
                    bodies.Add(c.attachedRigidbody);
                }
            }
            var now = new HashSet<Pair>();
            if (all.Count > 0) {
                var boxes = new Bounds[all.Count];
                for (int i = 0; i < all.Count; i++) {
                    boxes[i] = all[i].bounds;
                }
                for (int i = 0; i < all.Count; i++) {
                    if (!all[i].isTrigger) {
                        continue;
                    }
                    for (int j = 0; j < all.Count; j++) {
                        if (j == i || (all[j].isTrigger && j < i)) {
                            continue;
                        }
                        Rigidbody ri = bodies[i], rj = bodies[j];
                        if ((ri == null && rj == null) || (ri != null && ri == rj)) {
                            continue;
                        }
                        if (boxes[i].Intersects(boxes[j]) && Overlap(all[i], all[j])) {
                            now.Add(new Pair { A = all[i], B = all[j] });
                        }
                    }
                }
            }
            HashSet<Pair> before = s_touching;
            s_touching = now;
            foreach (Pair p in before) {
                if (!now.Contains(p)) {
                    Send(p, "OnTriggerExit");
                }
            }
            foreach (Pair p in now) {
                Send(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            ProcessCollisions(all, bodies);
        }

        private static HashSet<Pair> s_colliding = new HashSet<Pair>();

        /// <summary>
        /// OnCollisionEnter(Collision) for solid pairs that began to overlap, one side moving on a
        /// non-kinematic Rigidbody, as in Unity (no contact response). The contact is the point of
        /// the other collider's shape nearest the receiver's centre.
        /// </summary>
        private static void ProcessCollisions(List<Collider> all, List<Rigidbody> bodies)
        {
            var now = new HashSet<Pair>();
            for (int i = 0; i < all.Count; i++) {
                Rigidbody ri = bodies[i];
                if (all[i].isTrigger || ri == null || ri.isKinematic) {
                    continue;
                }
                for (int j = 0; j < all.Count; j++) {
                    Rigidbody rj = bodies[j];
                    if (j == i || all[j].isTrigger || rj == ri || (rj != null && !rj.isKinematic && j < i)) {
                        continue;
                    }
                    if (all[i].bounds.Intersects(all[j].bounds) && Overlap(all[i], all[j])) {
                        now.Add(new Pair { A = all[i], B = all[j] });
                    }
                }
            }
            HashSet<Pair> before = s_colliding;
            s_colliding = now;
            // Only OnCollisionEnter is ever sent here. Unity also sends OnCollisionStay while a
            // pair keeps touching and OnCollisionExit when it parts.
            foreach (Pair p in now) {
                if (!before.Contains(p)) {
                    Collide(p.A, p.B);
                    Collide(p.B, p.A);
                }
            }
        }

        private static void Collide(Collider self, Collider other)
        {
            if (self == null || other == null) {
                return;
            }
            Vector3 center = self.bounds.center;
            Vector3 point = other.ClosestPointShape(center);
            var collision = new Collision { collider = other };
            collision.contacts = new[] { new ContactPoint { point = point, normal = (center - point).normalized } };
            SendTo(self, collision, "OnCollisionEnter");
        }

        private static void Send(Pair p, string message)
        {
            if (p.A == null || p.B == null) {
                return;
            }
            SendTo(p.A, p.B, message);
            if (p.A != null && p.B != null) {
                SendTo(p.B, p.A, message);
            }
        }

        // The message, with the other Collider (a trigger message) or a Collision, goes to the collider's object and to
        // its Rigidbody's object if that is another one.
        private static void SendTo(Collider self, object argument, string message)
        {
            GameObject go = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            Invoke(go, argument, message);
            if (body != null && body.gameObject != go) {
                Invoke(body.gameObject, argument, message);
            }
        }

        private static void Invoke(GameObject go, object argument, string message)
        {
            // The other collider, which a handler may have destroyed.
            Collider other = argument as Collider ?? ((Collision)argument).collider;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
                if (mb == null || other == null) {
                    continue;
                }
                MethodInfo method = FindMethod(mb.GetType(), message, argument is Collision ? typeof(Collision) : typeof(Collider));
                if (method == null) {
                    continue;
                }
                try {
                    object result = method.Invoke(mb, method.GetParameters().Length == 1 ? new object[] { argument } : null);
                    IEnumerator routine = result as IEnumerator;
                    if (routine != null) {
                        mb.StartCoroutine(routine);
                    }
                } catch (TargetInvocationException e) {
                    Debug.LogException(e.InnerException ?? e);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        // The message method (private or public, declared on the type or a base) taking the argument type or nothing.
        private static MethodInfo FindMethod(Type type, string name, Type argument)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(flags)) {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType == argument))) {
                        found = m;
                        break;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        // Shape against shape: spheres, oriented boxes (separating axes) and a sphere against a box.
        private static bool Overlap(Collider a, Collider b)
        {
            SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
            if (sa != null) {
                return (b.ClosestPointShape(sa.WorldCenter) - sa.WorldCenter).sqrMagnitude <= sa.WorldRadius * sa.WorldRadius;
            }
            if (sb != null) {
                return (a.ClosestPointShape(sb.WorldCenter) - sb.WorldCenter).sqrMagnitude <= sb.WorldRadius * sb.WorldRadius;
            }
            BoxCollider ba = a as BoxCollider, bb = b as BoxCollider;
            // Unless one side is a SphereCollider, a pair overlaps here only when both colliders
            // are BoxColliders. Unity also tests capsule and mesh colliders against boxes.
            if (ba == null || bb == null) {
                return false;
            }
            Vector3 ca, ha, cb, hb;
            Vector3[] xa = ba.GetBox(out ca, out ha), xb = bb.GetBox(out cb, out hb);
            var axes = new List<Vector3>(xa);
            axes.AddRange(xb);
            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < 3; j++) {
                    Vector3 cross = Vector3.Cross(xa[i], xb[j]);
                    if (cross.sqrMagnitude > 1e-10f) {
                        axes.Add(cross.normalized);
                    }
                }
            }
            Vector3 d = cb - ca;
            foreach (Vector3 axis in axes) {
                float ra = 0f, rb = 0f;
                for (int k = 0; k < 3; k++) {
                    ra += ha[k] * Math.Abs(Vector3.Dot(xa[k], axis));
                    rb += hb[k] * Math.Abs(Vector3.Dot(xb[k], axis));
                }
                if (Math.Abs(Vector3.Dot(d, axis)) > ra + rb) {
                    return false;
                }
            }
            return true;
        }
    }
}

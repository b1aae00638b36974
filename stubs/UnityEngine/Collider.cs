// Stand-in for Unity's colliders (UnityEngine): Collider, BoxCollider, SphereCollider as world-space shapes for Physics queries; no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        // Every collider made (components are always constructed); Physics skips the dead ones and drops the destroyed.
        internal static readonly List<Collider> s_all = new List<Collider>();

        public Collider() { s_all.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        /// <summary>The world-space axis-aligned box around the shape.</summary>
        public Bounds bounds { get { return ShapeBounds(); } }

        // In the scene (not a prefab asset), enabled and active.
        internal bool IsLive { get { return !m_destroyed && enabled && gameObject != null && gameObject.activeInHierarchy && !gameObject.IsAsset; } }

        /// <summary>
        /// The bounds property calls this no matter what enabled or the GameObject's active state
        /// say. Unity's Collider.bounds gives an empty box when the collider is disabled or its
        /// GameObject is inactive.
        /// </summary>
        internal virtual Bounds ShapeBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>Ray from outside the shape: distance and normal of the entry point (origin inside: no hit, as Unity).</summary>
        internal virtual bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        /// <summary>The point of the shape nearest to p (p itself when inside).</summary>
        internal virtual Vector3 ClosestPointShape(Vector3 p) { return transform.position; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        // World centre, unit axes and half extents of the oriented box.
        internal void GetBox(out Vector3 c, out Vector3 x, out Vector3 y, out Vector3 z, out Vector3 half)
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            c = t.TransformPoint(center);
            x = r * Vector3.right;
            y = r * Vector3.up;
            z = r * Vector3.forward;
            half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
        }

        internal Vector3[] GetBox(out Vector3 c, out Vector3 half)
        {
            Vector3 x, y, z;
            GetBox(out c, out x, out y, out z, out half);
            return new Vector3[] { x, y, z };
        }

        internal override Bounds ShapeBounds()
        {
            Vector3 c, x, y, z, h;
            GetBox(out c, out x, out y, out z, out h);
            Vector3 e = new Vector3(
                Math.Abs(x.x) * h.x + Math.Abs(y.x) * h.y + Math.Abs(z.x) * h.z,
                Math.Abs(x.y) * h.x + Math.Abs(y.y) * h.y + Math.Abs(z.y) * h.z,
                Math.Abs(x.z) * h.x + Math.Abs(y.z) * h.y + Math.Abs(z.z) * h.z);
            return new Bounds(c, e * 2f);
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 c, x, y, z, half;
            GetBox(out c, out x, out y, out z, out half);
            distance = 0f;
            normal = Vector3.zero;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 enter = Vector3.zero;
            if (!Slab(origin - c, dir, x, half.x, ref tmin, ref tmax, ref enter)
                || !Slab(origin - c, dir, y, half.y, ref tmin, ref tmax, ref enter)
                || !Slab(origin - c, dir, z, half.z, ref tmin, ref tmax, ref enter)
                || tmin < 0f || tmin > tmax || tmin > maxDistance || enter == Vector3.zero) {
                return false;
            }
            distance = tmin;
            normal = enter;
            return true;
        }

        // One pair of faces: narrows [tmin, tmax]; enter is the outward normal of the face entered last.
        private static bool Slab(Vector3 rel, Vector3 dir, Vector3 axis, float half, ref float tmin, ref float tmax, ref Vector3 enter)
        {
            float o = Vector3.Dot(rel, axis);
            float d = Vector3.Dot(dir, axis);
            if (Math.Abs(d) < 1e-8f) {
                return Math.Abs(o) <= half;
            }
            float t1 = (-half - o) / d, t2 = (half - o) / d;
            if (t1 > t2) {
                float tmp = t1; t1 = t2; t2 = tmp;
            }
            if (t1 > tmin) {
                tmin = t1;
                enter = d > 0f ? -axis : axis;
            }
            tmax = Math.Min(tmax, t2);
            return true;
        }

        internal override Vector3 ClosestPointShape(Vector3 p)
        {
            Vector3 c, x, y, z, h;
            GetBox(out c, out x, out y, out z, out h);
            Vector3 d = p - c;
            return c + x * Mathf.Clamp(Vector3.Dot(d, x), -h.x, h.x) + y * Mathf.Clamp(Vector3.Dot(d, y), -h.y, h.y)
                + z * Mathf.Clamp(Vector3.Dot(d, z), -h.z, h.z);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Bounds ShapeBounds() { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            distance = 0f;
            normal = Vector3.zero;
            Vector3 oc = origin - c;
            float b = Vector3.Dot(oc, dir);
            float cc = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - cc;
            if (cc < 0f || disc < 0f) {
                return false;
            }
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance) {
                return false;
            }
            distance = t;
            normal = r > 0f ? (origin + dir * t - c) / r : -dir;
            return true;
        }

        internal override Vector3 ClosestPointShape(Vector3 p)
        {
            Vector3 c = WorldCenter;
            Vector3 d = p - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;

        /// <summary>No simulation: forces are ignored.</summary>
        public void AddForce(Vector3 force) { }
    }

    /// <summary>What OnCollisionEnter receives (Physics sends it when a moving body starts to touch a solid collider).</summary>
    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }
}

// Stand-in for UnityEngine's colliders: each shape counts as its world axis-aligned box, a sphere as a sphere.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();

        public Bounds bounds
        {
            get { Box(out Vector3 c, out Vector3 e); return new Bounds(c, e * 2f); }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        internal virtual void Local(out Vector3 center, out Vector3 half) { center = Vector3.zero; half = Vector3.zero; }

        internal virtual bool Sphere(out Vector3 c, out float r) { c = Vector3.zero; r = 0f; return false; }

        internal void Box(out Vector3 c, out Vector3 e)
        {
            if (Sphere(out c, out float r)) { e = new Vector3(r, r, r); return; }
            Local(out Vector3 lc, out Vector3 h);
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Quaternion q = t.rotation;
            c = t.TransformPoint(lc);
            // A rotated box grows to its world axis-aligned box, e.g. a unit cube turned 45° about
            // y spans about 1.41 in x and z, so rays and overlaps here can hit corners that lie
            // outside Unity's turned box.
            e = Abs(q * new Vector3(h.x * s.x, 0f, 0f)) + Abs(q * new Vector3(0f, h.y * s.y, 0f)) + Abs(q * new Vector3(0f, 0f, h.z * s.z));
        }

        // Distance from p to the shape, 0 inside.
        internal float Distance(Vector3 p)
        {
            if (Sphere(out Vector3 c, out float r)) return Math.Max(0f, Vector3.Distance(p, c) - r);
            return Vector3.Distance(p, bounds.ClosestPoint(p));
        }

        // d is a unit direction; a ray starting inside the shape misses it, as in Unity.
        internal bool Ray(Vector3 o, Vector3 d, float max, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float t;
            Vector3 n;
            if (Sphere(out Vector3 c, out float r))
            {
                Vector3 m = o - c;
                float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r, disc = b * b - cc;
                if (cc <= 0f || b > 0f || disc < 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                n = (o + d * t - c).normalized;
            }
            else
            {
                Box(out c, out Vector3 e);
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    float oi = At(o, i), di = At(d, i), lo = At(c, i) - At(e, i), hi = At(c, i) + At(e, i);
                    if (Math.Abs(di) < 1e-8f)
                    {
                        if (oi < lo || oi > hi) return false;
                        continue;
                    }
                    float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                    if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                    if (t1 > tmin) { tmin = t1; axis = i; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) return false;
                }
                if (tmin < 0f) return false;
                t = tmin;
                float sn = At(d, axis) > 0f ? -1f : 1f;
                n = Axis(axis, sn);
            }
            if (t > max) return false;
            hit = new RaycastHit { point = o + d * t, normal = n, distance = t, collider = this };
            return true;
        }

        internal static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        // The unit axis i (0 x, 1 y, 2 z) times s.
        internal static Vector3 Axis(int i, float s) => new Vector3(i == 0 ? s : 0f, i == 1 ? s : 0f, i == 2 ? s : 0f);

        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void Local(out Vector3 c, out Vector3 half) { c = center; half = size * 0.5f; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool Sphere(out Vector3 c, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(center);
            r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override void Local(out Vector3 c, out Vector3 half)
        {
            // Height 2, radius 0.5 and direction 1 give half extents (0.5, 1, 0.5), a 1×2×1 box
            // whose corners count as hits here, unlike Unity's capsule with its rounded ends.
            float a = Math.Max(height * 0.5f, radius);
            c = center;
            half = new Vector3(direction == 0 ? a : radius, direction == 1 ? a : radius, direction == 2 ? a : radius);
        }
    }
}

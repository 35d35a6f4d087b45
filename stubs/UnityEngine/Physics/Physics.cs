// Stand-in for UnityEngine.Physics, RaycastHit, LayerMask and Collision: queries over enabled colliders and the fixed-step contacts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };
    }

    /// <summary>
    /// Holds only the other collider, whereas Unity's Collision also gives contact points, relative
    /// velocity, impulse and the other rigidbody.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static Dictionary<(Collider, Collider), bool> s_Contacts = new Dictionary<(Collider, Collider), bool>();

        static List<Collider> Live(int mask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (Valid(c) && (mask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        static bool Valid(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len < 1e-6f) return hits;
            foreach (Collider c in Live(layerMask))
                if (c.Ray(origin, direction / len, maxDistance, out RaycastHit h)) hits.Add(h);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, maxDistance, layerMask).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
            => Live(layerMask).FindAll(c => c.Distance(position) <= radius).ToArray();

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers)
            => Live(layerMask).FindAll(c => SegmentDistance(c, point0, point1) <= radius).ToArray();

        // The distance to a convex shape is convex along a segment, so a ternary search finds its least value.
        static float SegmentDistance(Collider c, Vector3 p0, Vector3 p1)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (c.Distance(p0 + (p1 - p0) * m1) < c.Distance(p0 + (p1 - p0) * m2)) hi = m2; else lo = m1;
            }
            return c.Distance(p0 + (p1 - p0) * ((lo + hi) * 0.5f));
        }

        static bool Dynamic(Rigidbody rb) => rb != null && !rb.isKinematic;

        static bool Overlap(Collider a, Collider b)
        {
            if (a.Sphere(out Vector3 c, out float r)) return b.Distance(c) < r;
            if (b.Sphere(out c, out r)) return a.Distance(c) < r;
            a.Box(out Vector3 ca, out Vector3 ea);
            b.Box(out Vector3 cb, out Vector3 eb);
            return Math.Abs(ca.x - cb.x) < ea.x + eb.x && Math.Abs(ca.y - cb.y) < ea.y + eb.y && Math.Abs(ca.z - cb.z) < ea.z + eb.z;
        }

        // Pushes the dynamic side(s) out along the axis of least box overlap.
        static void Separate(Collider a, Rigidbody ra, Collider b, Rigidbody rb)
        {
            a.Box(out Vector3 ca, out Vector3 ea);
            b.Box(out Vector3 cb, out Vector3 eb);
            int axis = 0;
            float depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = Collider.At(ea, i) + Collider.At(eb, i) - Math.Abs(Collider.At(cb, i) - Collider.At(ca, i));
                if (o < depth) { depth = o; axis = i; }
            }
            if (depth <= 0f) return;
            float s = Collider.At(cb, axis) >= Collider.At(ca, axis) ? 1f : -1f;
            Vector3 n = Collider.Axis(axis, s);
            bool da = Dynamic(ra), db = Dynamic(rb);
            float share = da && db ? 0.5f : 1f;
            if (da) ra.Push(n * (-depth * share), n * -1f);
            if (db) rb.Push(n * (depth * share), n);
        }

        /// <summary>
        /// Overlaps are pushed apart by position alone and split evenly whatever the masses, with
        /// no bounce, friction or spin, unlike the solver behind Unity's Physics.Simulate.
        /// </summary>
        public static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                if (body.gameObject.activeInHierarchy) body.Integrate(step);

            List<Collider> cols = Live(AllLayers);
            var bodies = new Rigidbody[cols.Count];
            for (int i = 0; i < cols.Count; i++) bodies[i] = cols[i].attachedRigidbody;
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra == rb) continue;
                    Collider a = cols[i], b = cols[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
                    if (!Overlap(a, b)) continue;
                    if (!trigger) Separate(a, ra, b, rb);
                    now[a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a)] = trigger;
                }

            var old = s_Contacts;
            s_Contacts = now;
            foreach (var pair in now)
                Notify(pair.Key, pair.Value, old.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (var pair in old)
                if (!now.ContainsKey(pair.Key) && Valid(pair.Key.Item1) && Valid(pair.Key.Item2))
                    Notify(pair.Key, pair.Value, "Exit");
        }

        static void Notify((Collider, Collider) pair, bool trigger, string phase)
        {
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Send(pair.Item1, pair.Item2, message, trigger);
            Send(pair.Item2, pair.Item1, message, trigger);
        }

        static void Send(Collider self, Collider other, string message, bool trigger)
        {
            if (self == null || other == null) return;
            object arg = trigger ? (object)other : new Collision(other);
            Deliver(self.gameObject, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Deliver(body.gameObject, message, arg);
        }

        static void Deliver(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            try { go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

// Stand-in for Unity's 3D physics as the game uses it: Collider (enabled, isTrigger, bounds), BoxCollider (center,
// size; world bounds from the transform), trigger events and Physics.Raycast against the same boxes.
// Each frame, enabled colliders on active objects that start or stop overlapping, at least one of them a
// trigger, send OnTriggerEnter / OnTriggerExit(Collider other) to the MonoBehaviours of both
// objects. A pair whose collider is disabled, deactivated or destroyed is dropped without OnTriggerExit (as Unity
// does). No rigidbodies, forces or layer matrix.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_enabled = true;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get; set; }

        /// <summary>The world-space box the collider covers.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool IsLive
        {
            get { return m_enabled && !m_destroyed && !ReferenceEquals(m_gameObject, null) && !m_gameObject.m_isAsset && m_gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 h = size * 0.5f;
                Vector3 c = center;
                Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(c.x + ((i & 1) == 0 ? -h.x : h.x), c.y + ((i & 2) == 0 ? -h.y : h.y), c.z + ((i & 4) == 0 ? -h.z : h.z));
                    Vector3 w = t.TransformPoint(corner);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                Bounds b = new Bounds();
                b.SetMinMax(min, max);
                return b;
            }
        }
    }

    public struct RaycastHit
    {
        private Collider m_Collider;
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
    }

    public static class Physics
    {
        // ---- raycasts ----

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            Vector3 origin = ray.origin;
            hitInfo = new RaycastHit();
            Vector3 dir = ray.direction.normalized;
            if (dir == Vector3.zero) return false;
            bool any = false;
            float best = float.PositiveInfinity;
            foreach (Collider c in EngineCore.s_colliders.ToArray())
            {
                if (!c.IsLive) continue;
                if ((layerMask & (1 << (c.m_gameObject.layer & 31))) == 0) continue;
                float d;
                Vector3 n;
                // Each collider is tested against its world bounds, so a rotated BoxCollider is
                // hit on its axis-aligned bounding box, unlike Unity, which tests the rotated box
                // itself.
                if (!RayBox(origin, dir, c.bounds, maxDistance, out d, out n) || d >= best) continue;
                best = d;
                any = true;
                hitInfo = new RaycastHit(c, origin + dir * d, n, d);
            }
            return any;
        }

        /// <summary>Slab test of a ray against an axis-aligned box.</summary>
        internal static bool RayBox(Vector3 o, Vector3 d, Bounds b, float maxDistance, out float dist, out Vector3 normal)
        {
            dist = 0f;
            normal = Vector3.zero;
            Vector3 min = b.min, max = b.max;
            // Because tmin starts at 0, an origin inside the box makes every entry t negative, so
            // axisHit stays -1 and the hit is reported at distance 0 with a zero normal; Unity's
            // Raycast does not detect a collider the ray starts inside.
            float tmin = 0f, tmax = maxDistance;
            int axisHit = -1;
            float sign = 0f;
            for (int a = 0; a < 3; a++)
            {
                float oa = a == 0 ? o.x : a == 1 ? o.y : o.z;
                float da = a == 0 ? d.x : a == 1 ? d.y : d.z;
                float mn = a == 0 ? min.x : a == 1 ? min.y : min.z;
                float mx = a == 0 ? max.x : a == 1 ? max.y : max.z;
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < mn || oa > mx) return false;
                    continue;
                }
                float t1 = (mn - oa) / da, t2 = (mx - oa) / da;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tmin) { tmin = t1; axisHit = a; sign = da > 0 ? -1f : 1f; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            dist = tmin;
            if (axisHit == 0) normal = new Vector3(sign, 0f, 0f);
            else if (axisHit == 1) normal = new Vector3(0f, sign, 0f);
            else if (axisHit == 2) normal = new Vector3(0f, 0f, sign);
            return true;
        }

        // ---- triggers ----

        private struct Pair
        {
            public Collider a, b;
        }

        private static Dictionary<long, Pair> s_pairs = new Dictionary<long, Pair>();

        private static long Key(Collider a, Collider b)
        {
            int x = a.m_instanceId, y = b.m_instanceId;
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)(uint)x << 32) | (uint)y;
        }

        /// <summary>Finds the trigger overlaps of this frame and sends enter/exit (called once a frame).</summary>
        internal static void RunTriggers()
        {
            // Overlaps are checked once per rendered frame here, need no Rigidbody and never send
            // OnTriggerStay; Unity checks them in its physics step, only for pairs where one
            // object has a Rigidbody, and sends OnTriggerStay while they keep overlapping.
            List<Collider> live = new List<Collider>();
            foreach (Collider c in EngineCore.s_colliders) if (c.IsLive) live.Add(c);
            int n = live.Count;
            Bounds[] bs = new Bounds[n];
            for (int i = 0; i < n; i++) bs[i] = live[i].bounds;
            int[] order = new int[n];
            for (int i = 0; i < n; i++) order[i] = i;
            Array.Sort(order, (p, q) => bs[p].min.x.CompareTo(bs[q].min.x));

            Dictionary<long, Pair> now = new Dictionary<long, Pair>();
            for (int i = 0; i < n; i++)
            {
                int ia = order[i];
                Bounds ba = bs[ia];
                Collider ca = live[ia];
                float maxX = ba.max.x;
                for (int j = i + 1; j < n; j++)
                {
                    int ib = order[j];
                    Bounds bb = bs[ib];
                    if (bb.min.x > maxX) break;
                    Collider cb = live[ib];
                    if (!ca.isTrigger && !cb.isTrigger) continue;
                    if (ReferenceEquals(ca.m_gameObject, cb.m_gameObject)) continue;
                    if (bb.min.y > ba.max.y || ba.min.y > bb.max.y || bb.min.z > ba.max.z || ba.min.z > bb.max.z) continue;
                    Pair p;
                    p.a = ca;
                    p.b = cb;
                    now[Key(ca, cb)] = p;
                }
            }

            Dictionary<long, Pair> old = s_pairs;
            s_pairs = now;
            foreach (KeyValuePair<long, Pair> kv in old)
            {
                if (now.ContainsKey(kv.Key)) continue;
                Pair p = kv.Value;
                if (!p.a.IsLive || !p.b.IsLive) continue;
                Send(p.a, p.b, "OnTriggerExit");
            }
            foreach (KeyValuePair<long, Pair> kv in now)
            {
                Pair p = kv.Value;
                if (old.ContainsKey(kv.Key) || !p.a.IsLive || !p.b.IsLive) continue;
                Send(p.a, p.b, "OnTriggerEnter");
            }
        }

        private static void Send(Collider a, Collider b, string message)
        {
            SendOne(a, b, message);
            if (a.IsLive && b.IsLive) SendOne(b, a, message);
        }

        private static void SendOne(Collider self, Collider other, string message)
        {
            foreach (Component c in self.m_gameObject.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.m_destroyed) continue;
                object r;
                Messages.TryCallMessage(mb, message, other, true, out r);
            }
        }

        internal static void Clear() { s_pairs = new Dictionary<long, Pair>(); }
    }
}

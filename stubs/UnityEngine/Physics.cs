// Stand-in for Unity's 3D physics as the game uses it: Collider (enabled, isTrigger, bounds), BoxCollider (center,
// size; world bounds from the transform), trigger events and Physics.Raycast against the same boxes.
// Each frame, enabled colliders on active objects that start, keep or stop overlapping, at least one of them a
// trigger, send OnTriggerEnter / OnTriggerStay / OnTriggerExit(Collider other) to the MonoBehaviours of both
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
        public Rigidbody attachedRigidbody { get { return ReferenceEquals(m_gameObject, null) ? null : m_gameObject.GetComponentInParent<Rigidbody>(); } }
        public Material material { get; set; }
        public Material sharedMaterial { get; set; }
        public float contactOffset { get; set; } = 0.01f;

        /// <summary>The world-space box the collider covers.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool IsLive
        {
            get { return m_enabled && !m_destroyed && !ReferenceEquals(m_gameObject, null) && !m_gameObject.m_isAsset && m_gameObject.activeInHierarchy; }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            Vector3 n;
            if (!Physics.RayBox(ray.origin, ray.direction, bounds, maxDistance, out d, out n)) return false;
            hitInfo = new RaycastHit(this, ray.origin + ray.direction * d, n, d);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }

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
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
        public Rigidbody rigidbody { get { return m_Collider == null ? null : m_Collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        // ---- raycasts ----

        public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray.origin, ray.direction, out h, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float maxDistance) { RaycastHit h; return Raycast(ray.origin, ray.direction, out h, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit h; return Raycast(ray.origin, ray.direction, out h, maxDistance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { RaycastHit h; return Raycast(origin, direction, out h, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool any = false;
            float best = float.PositiveInfinity;
            foreach (Collider c in EngineCore.s_colliders.ToArray())
            {
                if (!c.IsLive) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                if ((layerMask & (1 << (c.m_gameObject.layer & 31))) == 0) continue;
                float d;
                Vector3 n;
                if (!RayBox(origin, dir, c.bounds, maxDistance, out d, out n) || d >= best) continue;
                best = d;
                any = true;
                hitInfo = new RaycastHit(c, origin + dir * d, n, d);
            }
            return any;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = ray.direction.normalized;
            foreach (Collider c in EngineCore.s_colliders.ToArray())
            {
                if (!c.IsLive || (layerMask & (1 << (c.m_gameObject.layer & 31))) == 0) continue;
                float d;
                Vector3 n;
                if (RayBox(ray.origin, dir, c.bounds, maxDistance, out d, out n)) hits.Add(new RaycastHit(c, ray.origin + dir * d, n, d));
            }
            return hits.ToArray();
        }

        /// <summary>Slab test of a ray against an axis-aligned box.</summary>
        internal static bool RayBox(Vector3 o, Vector3 d, Bounds b, float maxDistance, out float dist, out Vector3 normal)
        {
            dist = 0f;
            normal = Vector3.zero;
            Vector3 min = b.min, max = b.max;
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
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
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

        /// <summary>Finds the trigger overlaps of this frame and sends enter/stay/exit (called once a frame).</summary>
        internal static void RunTriggers()
        {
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
                if (!p.a.IsLive || !p.b.IsLive) continue;
                Send(p.a, p.b, old.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter");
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

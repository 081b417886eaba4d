// Stand-in for Unity's Transform: the parent/children hierarchy and local/world position, rotation and scale.
// World maths: a point p of this transform is parent.TransformPoint(localPosition + localRotation * (localScale * p));
// lossyScale multiplies the local scales up the chain (rotation ignored for scale, as the game is 2D).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        protected Transform() { }

        internal static Transform Create() { return new Transform(); }

        private static bool IsIdentity(Quaternion q) { return q.x == 0f && q.y == 0f && q.z == 0f; }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) || p.m_destroyed) p = null;
            if (ReferenceEquals(p, m_parent)) return;
            for (Transform t = p; t != null; t = t.m_parent)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a transform a child of itself or of its children."); return; }
            Vector3 wp = Vector3.zero, ls = Vector3.one;
            Quaternion wr = Quaternion.identity;
            if (worldPositionStays) { wp = position; wr = rotation; ls = lossyScale; }
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(Div(ls.x, ps.x), Div(ls.y, ps.y), Div(ls.z, ps.z));
            }
            if (!ReferenceEquals(m_gameObject, null)) EngineCore.RefreshActivation(m_gameObject);
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

        public Transform Find(string name)
        {
            if (name == null) return null;
            string[] parts = name.Split('/');
            Transform cur = this;
            foreach (string part in parts)
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in cur.m_children) if (c.m_gameObject.m_name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public Transform FindChild(string name) { return Find(name); }

        // ---- local values ----

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        // ---- world values ----

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get
            {
                if (m_parent == null) return m_localRotation;
                Quaternion pr = m_parent.rotation;
                return IsIdentity(pr) ? m_localRotation : pr * m_localRotation;
            }
            set
            {
                if (m_parent == null) { m_localRotation = value; return; }
                Quaternion pr = m_parent.rotation;
                m_localRotation = IsIdentity(pr) ? value : Quaternion.Inverse(pr) * value;
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        // ---- conversions ----

        private Vector3 LocalToParent(Vector3 p)
        {
            Vector3 s = new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
            if (!IsIdentity(m_localRotation)) s = m_localRotation * s;
            return m_localPosition + s;
        }

        private Vector3 ParentToLocal(Vector3 p)
        {
            Vector3 d = p - m_localPosition;
            if (!IsIdentity(m_localRotation)) d = Quaternion.Inverse(m_localRotation) * d;
            return new Vector3(Div(d.x, m_localScale.x), Div(d.y, m_localScale.y), Div(d.z, m_localScale.z));
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = LocalToParent(p);
            return m_parent == null ? r : m_parent.TransformPoint(r);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            return ParentToLocal(q);
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        // ---- movement ----

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position = position + translation;
            else position = position + TransformDirection(translation);
        }

        public void Rotate(Vector3 eulerAngles) { m_localRotation = m_localRotation * Quaternion.Euler(eulerAngles); }
    }
}

// Stand-in for Unity's Component and Behaviour (and the SendMessageOptions enum): a component's transform,
// gameObject, tag and name, the GetComponent.../SendMessage... forwards to its GameObject, and Behaviour.enabled
// (which sends OnEnable/OnDisable to MonoBehaviours).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return ReferenceEquals(m_gameObject, null) ? null : m_gameObject.m_transform; } }

        internal override string GetNameCore() { return ReferenceEquals(m_gameObject, null) ? m_name : m_gameObject.m_name; }
        internal override void SetNameCore(string value) { if (ReferenceEquals(m_gameObject, null)) m_name = value; else m_gameObject.m_name = value; }

        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
        public void BroadcastMessage(string methodName) { m_gameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_gameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
        public void SendMessageUpwards(string methodName) { m_gameObject.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { m_gameObject.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, value, options); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_gameObject.SendMessageUpwards(methodName, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                // Only MonoBehaviours react to the change in this stub; other behaviours just
                // store the flag, while in Unity disabling one, such as an AudioSource, also stops
                // what it does.
                if (!ReferenceEquals(mb, null) && !m_destroyed && !ReferenceEquals(m_gameObject, null)) EngineCore.RefreshBehaviour(mb);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && !m_destroyed && !ReferenceEquals(m_gameObject, null) && m_gameObject.activeInHierarchy; }
        }
    }
}

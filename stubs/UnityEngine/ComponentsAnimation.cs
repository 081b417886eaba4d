// Stand-in for Unity's Animator (parameters and the last played state as state; nothing is animated),
// AnimatorStateInfo, ParticleSystem (play state and a few start values; nothing is emitted) and Rigidbody
// (state only; no forces are simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime;
        internal float m_length;
        internal bool m_loop;

        public int fullPathHash { get { return m_name == null ? 0 : Animator.StringToHash(m_name); } }
        public int shortNameHash { get { return fullPathHash; } }
        public int nameHash { get { return fullPathHash; } }
        public float normalizedTime { get { return m_normalizedTime; } }
        public float length { get { return m_length; } }
        public float speed { get { return 1f; } }
        public float speedMultiplier { get { return 1f; } }
        public int tagHash { get { return 0; } }
        public bool loop { get { return m_loop; } }

        /// <summary>True when name is the state last played (by its name or a "Layer.Name" path ending in it).</summary>
        public bool IsName(string name)
        {
            if (m_name == null || name == null) return false;
            if (name == m_name) return true;
            int dot = name.LastIndexOf('.');
            return dot >= 0 && name.Substring(dot + 1) == m_name;
        }

        public bool IsTag(string tag) { return false; }
    }

    public class Animator : Behaviour
    {
        private Dictionary<int, float> m_ownFloats = new Dictionary<int, float>();
        private Dictionary<int, int> m_ownInts = new Dictionary<int, int>();
        private Dictionary<int, bool> m_ownBools = new Dictionary<int, bool>();
        private HashSet<int> m_ownTriggers = new HashSet<int>();
        private OwnerMark m_owner;

        // Instantiate makes a field-by-field copy: the copy takes its own parameter tables at first use.
        private void Own()
        {
            if (OwnerMark.Owns(m_owner, this)) return;
            m_ownFloats = new Dictionary<int, float>(m_ownFloats);
            m_ownInts = new Dictionary<int, int>(m_ownInts);
            m_ownBools = new Dictionary<int, bool>(m_ownBools);
            m_ownTriggers = new HashSet<int>(m_ownTriggers);
            m_owner = new OwnerMark(this);
        }

        private Dictionary<int, float> m_floats { get { Own(); return m_ownFloats; } }
        private Dictionary<int, int> m_ints { get { Own(); return m_ownInts; } }
        private Dictionary<int, bool> m_bools { get { Own(); return m_ownBools; } }
        private HashSet<int> m_triggers { get { Own(); return m_ownTriggers; } }
        private static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
        private string m_state;
        private float m_playedAt;
        private float m_startNormalizedTime;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool isInitialized { get { return true; } }
        public int layerCount { get { return 1; } }

        public static int StringToHash(string name)
        {
            if (name == null) name = string.Empty;
            // FNV-1a, kept stable for the run.
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) { h ^= c; h *= 16777619; }
                int r = (int)h;
                lock (s_names) { s_names[r] = name; }
                return r;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_playedAt = Time.time;
            m_startNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            string n;
            lock (s_names) { if (!s_names.TryGetValue(stateNameHash, out n)) n = stateNameHash.ToString(); }
            Play(n, layer, normalizedTime);
        }

        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }

        public void Stop() { }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public void Rebind() { m_state = null; }
        public void Update(float deltaTime) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.m_name = m_state;
            info.m_length = 0f;
            // No clip lengths are known: a played state counts as finished once a frame has passed.
            info.m_normalizedTime = m_state == null ? 0f : (Time.time > m_playedAt ? Math.Max(1f, m_startNormalizedTime) : m_startNormalizedTime);
            return info;
        }

        /// <summary>There are no transitions: the next state is always none.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        public bool IsInTransition(int layerIndex) { return false; }

        public void SetFloat(string name, float value) { m_floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_floats[id] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float f; return m_floats.TryGetValue(id, out f) ? f : 0f; }

        public void SetInteger(string name, int value) { m_ints[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int i; return m_ints.TryGetValue(id, out i) ? i : 0; }

        public void SetBool(string name, bool value) { m_bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool b; return m_bools.TryGetValue(id, out b) && b; }

        public void SetTrigger(string name) { m_triggers.Add(StringToHash(name)); }
        public void SetTrigger(int id) { m_triggers.Add(id); }
        public void ResetTrigger(string name) { m_triggers.Remove(StringToHash(name)); }
        public void ResetTrigger(int id) { m_triggers.Remove(id); }

        /// <summary>Whether a trigger is set and not reset (for tests; Unity has no such getter).</summary>
        internal bool IsTriggerSet(string name) { return m_triggers.Contains(StringToHash(name)); }
    }

    public sealed class ParticleSystem : Component
    {
        private bool m_playing;
        private bool m_paused;

        public bool isPlaying { get { return m_playing && !m_paused; } }
        public bool isPaused { get { return m_paused; } }
        public bool isStopped { get { return !m_playing && !m_paused; } }
        public bool isEmitting { get { return m_playing && !m_paused; } }
        public int particleCount { get { return 0; } }
        public float time { get; set; }
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public float gravityModifier { get; set; }
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float duration { get { return 5f; } }
        public int maxParticles { get; set; } = 1000;
        public uint randomSeed { get; set; }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new ParticleSystem[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.m_playing = true; p.m_paused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.m_playing = false; p.m_paused = false; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { if (p.m_playing) p.m_paused = true; } }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddForce(float x, float y, float z) { }
        public void AddTorque(Vector3 torque) { }
        public void Sleep() { }
        public void WakeUp() { }
        public bool IsSleeping() { return false; }
    }
}

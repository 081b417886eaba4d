// Stand-in for Unity's Animator (nothing is animated; there are no transitions), AnimatorStateInfo,
// ParticleSystem (play state and a few start values; nothing is emitted) and Rigidbody (state only; no forces
// are simulated).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        /// <summary>No state is ever playing, so the current and next states are always none.</summary>
        public bool IsName(string name) { return false; }
        public float normalizedTime { get { return 0f; } }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
        public void Stop() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public void SetFloat(string name, float value) { }
    }

    public sealed class ParticleSystem : Component
    {
        private bool m_playing;
        private bool m_paused;

        public float startSpeed { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;

        private IEnumerable<ParticleSystem> Systems() { return GetComponentsInChildren<ParticleSystem>(true); }

        public void Play() { foreach (ParticleSystem p in Systems()) { p.m_playing = true; p.m_paused = false; } }
        public void Stop() { foreach (ParticleSystem p in Systems()) { p.m_playing = false; p.m_paused = false; } }
        public void Pause() { foreach (ParticleSystem p in Systems()) { if (p.m_playing) p.m_paused = true; } }
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
    }
}

// Stand-in for Unity's audio types, state only (no sound is made): AudioSource and AudioClip.
// A clip's length is 0 unless it was made with AudioClip.Create; a playing source that does not loop stops once
// its clip's length has passed in real time (a clip of length 0 reports isPlaying only in the frame Play was called).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int m_samples;
        private int m_frequency = 44100;

        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.m_samples = Math.Max(0, lengthSamples);
            c.m_frequency = Math.Max(1, frequency);
            return c;
        }

        internal static AudioClip CreateBlank(string name) { return Create(name, 0, 1, 44100, false); }

        public float length { get { return (float)m_samples / m_frequency; } }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool m_playing;
        private bool m_paused;
        private float m_startRealtime;
        private float m_pausedAt;
        private int m_startFrame = -1;

        public AudioClip clip { get; set; }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        private float m_volume = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float panStereo { get { return m_pan; } set { m_pan = Mathf.Clamp(value, -1f, 1f); } }
        private float m_pan;

        private float Elapsed
        {
            get
            {
                if (!m_playing) return 0f;
                float t = (m_paused ? m_pausedAt : Time.realtimeSinceStartup) - m_startRealtime;
                return t * Math.Abs(pitch);
            }
        }

        private bool Finished
        {
            get
            {
                if (!m_playing || loop) return false;
                if (Time.frameCount == m_startFrame) return false;
                float len = clip == null ? 0f : clip.length;
                return Elapsed >= len;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (m_paused || !m_playing) return false;
                if (Finished) { m_playing = false; return false; }
                return true;
            }
        }

        public float time
        {
            get
            {
                if (!m_playing) return 0f;
                float len = clip == null ? 0f : clip.length;
                float t = Elapsed;
                if (len <= 0f) return 0f;
                return loop ? t % len : Math.Min(t, len);
            }
        }

        public void Play()
        {
            m_playing = true;
            m_paused = false;
            m_startRealtime = Time.realtimeSinceStartup;
            m_startFrame = Time.frameCount;
        }

        /// <summary>
        /// Empty in this stub, so nothing is recorded and isPlaying and time are untouched; Unity
        /// plays the clip once without setting clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
        }

        public void Pause()
        {
            if (m_playing && !m_paused && !Finished)
            {
                m_paused = true;
                m_pausedAt = Time.realtimeSinceStartup;
            }
        }

        public void UnPause()
        {
            if (m_paused)
            {
                m_startRealtime += Time.realtimeSinceStartup - m_pausedAt;
                m_paused = false;
                m_startFrame = Time.frameCount;
            }
        }
    }
}

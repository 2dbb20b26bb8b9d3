// Stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource (plays by time, nothing is heard), AudioListener.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

    public class AudioClip : Object
    {
        public float length;
        public int frequency = 44100, channels = 2;
        public int samples => (int)(length * frequency);
        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        bool m_playing, m_paused;
        float m_time;
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, panStereo, spatialBlend, dopplerLevel = 1f, spread, minDistance = 1f, maxDistance = 500f, reverbZoneMix = 1f;
        public bool loop, mute, playOnAwake = true, bypassEffects, bypassListenerEffects, bypassReverbZones, ignoreListenerPause, ignoreListenerVolume;
        public int priority = 128;
        public AudioRolloffMode rolloffMode;
        public AudioVelocityUpdateMode velocityUpdateMode;

        public bool isPlaying => m_playing && !m_paused;
        public float time { get => m_time < 0f ? 0f : m_time; set => m_time = value; }
        public int timeSamples { get => clip != null ? (int)(time * clip.frequency) : 0; set => m_time = clip != null ? (float)value / clip.frequency : 0f; }

        public void Play() { m_time = 0f; m_playing = true; m_paused = false; }
        // The wait before the start counts as negative time.
        public void PlayDelayed(float delay) { Play(); m_time = -delay; }
        public void Stop() { m_playing = m_paused = false; m_time = 0f; }
        public void Pause() { if (m_playing) m_paused = true; }
        public void UnPause() => m_paused = false;
        /// <summary>
        /// PlayOneShot does nothing in this stub; Unity plays the clip once alongside the source's
        /// own clip.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        // As Unity: a temporary object plays the clip and is destroyed after the clip's length.
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) => PlayClipAtPoint(c, position, 1f);
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var s = go.AddComponent<AudioSource>();
            s.clip = c; s.volume = volume; s.Play();
            Destroy(go, c != null ? c.length : 0f);
        }

        internal override void OnEngineMessage(string message)
        {
            base.OnEngineMessage(message);
            if (message == "OnEnable" && playOnAwake && clip != null && !m_playing) Play();
        }

        // A clip plays for its length (a clip of unknown length ends after one frame) unless it loops.
        internal override void EngineTick()
        {
            if (!m_playing || m_paused || (AudioListener.pause && !ignoreListenerPause)) return;
            m_time += Time.deltaTime * (m_time < 0f ? 1f : pitch);
            float len = clip != null ? clip.length : 0f;
            if (m_time >= 0f && m_time >= len) { if (loop && len > 0f) m_time %= len; else if (!loop) { m_playing = false; m_time = 0f; } }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}

// Stand-in for the Unity engine (UnityEngine): ParticleSystem, a timer of its play time (no particles are drawn).
namespace UnityEngine
{
    public class ParticleSystem : Behaviour
    {
        bool m_playing, m_paused, m_stopping;
        float m_time, m_stopTime;
        public float duration = 5f, startDelay, startSize = 1f, startLifetime = 5f, startSpeed = 5f, emissionRate = 10f, playbackSpeed = 1f;
        public bool loop = true, playOnAwake = true, enableEmission = true;
        public Color startColor = Color.white;

        public bool isPlaying => m_playing && !m_paused;
        public bool isPaused => m_paused;
        public bool isStopped => !m_playing && !m_paused;
        public float time { get => m_time; set => m_time = value; }

        ParticleSystem[] Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) p.Start(); }
        void Start() { if (!m_playing || m_stopping) m_time = 0f; m_playing = true; m_paused = m_stopping = false; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Tree(withChildren)) if (p.m_playing && !p.m_stopping) { p.m_stopping = true; p.m_stopTime = 0f; } }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var p in Tree(withChildren)) if (p.m_playing) p.m_paused = true; }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var p in Tree(withChildren)) if (p.m_stopping) { p.m_playing = p.m_stopping = false; } }

        internal override void OnEngineMessage(string message)
        {
            base.OnEngineMessage(message);
            if (message == "OnEnable" && playOnAwake && !m_playing) Start();
        }

        // Emission stops after duration (unless looping); the system stays alive while its last particles live.
        internal override void EngineTick()
        {
            if (!m_playing || m_paused) return;
            float dt = Time.deltaTime * playbackSpeed;
            m_time += dt;
            if (!loop && !m_stopping && m_time >= startDelay + duration) { m_stopping = true; m_stopTime = 0f; }
            if (m_stopping && (m_stopTime += dt) >= startLifetime) m_playing = m_stopping = false;
        }
    }
}

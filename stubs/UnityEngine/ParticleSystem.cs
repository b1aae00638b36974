// Stand-in for Unity's ParticleSystem (UnityEngine): no particles. It plays when its object is enabled
// (main.playOnAwake), stops when disabled and, unless main.loop, once main.duration (game seconds) has
// passed, then applies main.stopAction (Disable deactivates its object, Destroy destroys it).
namespace UnityEngine
{
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            public float duration { get { return m_system.m_duration; } set { m_system.m_duration = value; } }
            public bool loop { get { return m_system.m_loop; } set { m_system.m_loop = value; } }
            public bool playOnAwake { get { return m_system.m_playOnAwake; } set { m_system.m_playOnAwake = value; } }
            public ParticleSystemStopAction stopAction { get { return m_system.m_stopAction; } set { m_system.m_stopAction = value; } }
        }

        float m_duration = 5f;
        bool m_loop = true;
        bool m_playOnAwake = true;
        ParticleSystemStopAction m_stopAction;
        [System.NonSerialized] bool m_playing;
        [System.NonSerialized] float m_startTime;

        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get { return m_playing; } }

        public void Play() { m_playing = true; m_startTime = Time.time; }

        public void Stop() { m_playing = false; }

        // The frame loop sends Update only to started components; a plain component has no Start.
        void Awake() { m_started = true; }

        void OnEnable() { if (m_playOnAwake) Play(); }

        void OnDisable() { m_playing = false; }

        void Update()
        {
            if (!m_playing || m_loop || Time.time - m_startTime < m_duration) return;
            m_playing = false;
            if (m_stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (m_stopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
        }
    }
}

// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): playback state only, no sound.
// A source plays from Play until Stop, or until its clip's length has passed (unscaled time) unless it loops.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; a blank clip lasts one second.</summary>
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        [System.NonSerialized] private bool m_playing;
        [System.NonSerialized] private float m_startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get
            {
                if (m_playing && !loop && (clip == null || Time.unscaledTime - m_startTime >= clip.length)) m_playing = false;
                return m_playing;
            }
        }

        public void Play()
        {
            m_playing = clip != null;
            m_startTime = Time.unscaledTime;
        }

        public void Stop() { m_playing = false; }
    }
}

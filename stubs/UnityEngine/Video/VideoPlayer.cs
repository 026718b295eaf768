// A stand-in for UnityEngine.Video.VideoPlayer, written from this project's callers.
namespace UnityEngine.Video
{
    // Shows nothing: keeps its clip and a playback clock that runs on the engine's frames,
    // so preparation and the end of the clip are reported as a player would report them.
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] private VideoClip m_Clip;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_Looping;
        [SerializeField] private float m_PlaybackSpeed = 1f;

        private bool m_IsPreparing;
        private bool m_IsPrepared;
        private bool m_IsPlaying;
        private double m_Time;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                if (m_Clip == value)
                {
                    return;
                }
                bool wasPlaying = m_IsPlaying;
                Stop();
                m_Clip = value;
                if (wasPlaying || (m_PlayOnAwake && isActiveAndEnabled))
                {
                    Play();
                }
            }
        }

        public float playbackSpeed
        {
            get { return m_PlaybackSpeed; }
            set { m_PlaybackSpeed = value; }
        }

        public void Prepare()
        {
            if (!m_IsPrepared && m_Clip != null)
            {
                m_IsPreparing = true;
            }
        }

        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            Prepare();
            m_IsPlaying = true;
        }

        public void Stop()
        {
            m_IsPreparing = false;
            m_IsPrepared = false;
            m_IsPlaying = false;
            m_Time = 0.0;
        }

        protected virtual void OnEnable()
        {
            if (m_PlayOnAwake)
            {
                Play();
            }
        }

        protected virtual void OnDisable()
        {
            Stop();
        }

        // Preparation takes one frame; playback then advances with the frame's time.
        protected virtual void Update()
        {
            if (m_IsPreparing)
            {
                m_IsPreparing = false;
                m_IsPrepared = true;
                if (prepareCompleted != null)
                {
                    prepareCompleted(this);
                }
                return;
            }

            if (!m_IsPlaying || !m_IsPrepared)
            {
                return;
            }

            m_Time += Time.unscaledDeltaTime * m_PlaybackSpeed;
            if (m_Time >= m_Clip.length)
            {
                if (m_Looping)
                {
                    m_Time = m_Clip.length > 0.0 ? m_Time % m_Clip.length : 0.0;
                }
                else
                {
                    m_Time = m_Clip.length;
                    m_IsPlaying = false;
                }
                if (loopPointReached != null)
                {
                    loopPointReached(this);
                }
            }
        }
    }
}

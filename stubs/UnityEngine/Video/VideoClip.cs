// A stand-in for UnityEngine.Video.VideoClip, written from this project's callers.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField] private double m_Length;
        [SerializeField] private double m_FrameRate = 30.0;

        public double length
        {
            get { return m_Length; }
        }

        public double frameRate
        {
            get { return m_FrameRate; }
        }
    }
}

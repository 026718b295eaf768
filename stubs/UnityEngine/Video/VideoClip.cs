// A stand-in for UnityEngine.Video.VideoClip, written from this project's callers.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField] private double m_Length;

        public double length
        {
            get { return m_Length; }
        }
    }
}

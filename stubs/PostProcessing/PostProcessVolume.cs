// A stand-in for UnityEngine.Rendering.PostProcessing.PostProcessVolume, written from this project's callers.
namespace UnityEngine.Rendering.PostProcessing
{
    // Draws nothing: keeps its profile and whether it is enabled.
    public class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
    }
}

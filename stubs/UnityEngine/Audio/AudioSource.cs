// A stand-in for the Unity engine's audio module, written from this project's callers.
namespace UnityEngine
{
    /// Plays nothing.
    public class AudioSource : Behaviour
    {
    }
}

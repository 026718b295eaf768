// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    /// Projects nothing.
    public class Projector : Behaviour
    {
    }
}

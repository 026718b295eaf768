// A stand-in for the Unity engine's animation module, written from this project's callers.
namespace UnityEngine
{
    /// An animator controller asset known by its name; it holds no states.
    public class RuntimeAnimatorController : Object
    {
    }
}

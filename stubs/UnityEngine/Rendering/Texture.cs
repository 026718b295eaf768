// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    /// An image asset known by its name; holds no pixels.
    public class Texture : Object
    {
    }
}

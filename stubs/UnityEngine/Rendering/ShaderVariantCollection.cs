// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    public class ShaderVariantCollection : Object
    {
        /// Compiles the shaders ahead: there are none here.
        public void WarmUp()
        {
        }
    }
}

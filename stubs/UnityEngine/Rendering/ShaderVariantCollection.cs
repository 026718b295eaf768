// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }

        /// Compiles the shaders ahead: there are none here.
        public void WarmUp()
        {
            isWarmedUp = true;
        }
    }
}

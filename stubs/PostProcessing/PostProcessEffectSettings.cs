// A stand-in for UnityEngine.Rendering.PostProcessing.PostProcessEffectSettings and AmbientOcclusion, written from this project's callers.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
    }

    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
    }
}

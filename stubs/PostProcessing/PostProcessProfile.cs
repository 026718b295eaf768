// A stand-in for UnityEngine.Rendering.PostProcessing.PostProcessProfile, written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings setting in settings)
            {
                T typed = setting as T;
                if (typed != null)
                {
                    return typed;
                }
            }
            return null;
        }
    }
}

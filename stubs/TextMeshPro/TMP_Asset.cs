// A stand-in for TMPro.TMP_Asset, TMP_FontAsset and TMP_SpriteAsset, written from this project's callers.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
    }
}

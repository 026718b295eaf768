// A stand-in for UnityEngine.UI.LayoutRebuilder, written from this project's callers.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        // Nothing is laid out or drawn: there is no layout to rebuild.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

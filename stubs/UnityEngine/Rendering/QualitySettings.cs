// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    /// The quality level and vertical sync chosen; they change nothing else here.
    public static class QualitySettings
    {
        private static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int s_Level = s_Names.Length - 1;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
        }
    }
}

// A stand-in for UnityEngine.Screen and Cursor, written from this project's callers.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;

        /// <summary>
        /// A fixed list, where Unity reports the modes the display supports.
        /// </summary>
        private static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1440 }
        };

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static Resolution[] resolutions
        {
            get { return (Resolution[])s_Resolutions.Clone(); }
        }

        /// <summary>
        /// fullscreen is ignored here.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}

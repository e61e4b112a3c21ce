// Stand-in for UnityEngine.Screen, UnityEngine.Cursor and UnityEngine.QualitySettings: window
// and display settings that keep the values they are given.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        public static bool fullScreen { get; set; }

        // The display the window stands on.
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}

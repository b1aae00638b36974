// Stand-in for Unity's Screen, Resolution and Cursor (UnityEngine): plain settings; the host sets the screen size (default 1920x1080).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;

        public override string ToString() { return width + " x " + height; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        /// <summary>The display modes offered, smallest first.</summary>
        public static Resolution[] resolutions { get; set; } = {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1366, height = 768 },
            new Resolution { width = 1600, height = 900 }, new Resolution { width = 1680, height = 1050 },
            new Resolution { width = 1920, height = 1080 }, new Resolution { width = 1920, height = 1200 },
            new Resolution { width = 2560, height = 1440 },
        };

        /// <summary>
        /// Unity's currentResolution gives the display's mode in windowed mode, not the window
        /// size.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        /// <summary>
        /// Takes effect at once here; Unity applies a resolution change only when the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2,
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        /// <summary>Nothing is drawn: the image is not kept.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}

// Stand-in for the Unity engine, written for this project: Screen and Resolution (default 1706 x 960, windowed).
namespace UnityEngine
{
    public struct Resolution
    {
        private int m_Width;
        private int m_Height;

        internal Resolution(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public int width { get { return m_Width; } set { m_Width = value; } }
        public int height { get { return m_Height; } set { m_Height = value; } }
    }

    public sealed class Screen
    {
        private static int screenWidth = 1706;
        private static int screenHeight = 960;
        private static bool isFullScreen;
        private static bool cursorShown = true;
        // The desktop resolution (what currentResolution reports in a window).
        private static Resolution desktop = new Resolution(1706, 960);

        public static int width { get { return screenWidth; } }
        public static int height { get { return screenHeight; } }

        public static bool fullScreen
        {
            get { return isFullScreen; }
            set { isFullScreen = value; }
        }

        public static Resolution currentResolution
        {
            get { return isFullScreen ? new Resolution(screenWidth, screenHeight) : desktop; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The width and height change at once here, while Unity applies a resolution switch
            // only when the current frame ends.
            screenWidth = width;
            screenHeight = height;
            isFullScreen = fullscreen;
        }

        public static bool showCursor
        {
            get { return cursorShown; }
            set { cursorShown = value; }
        }

        internal static void Reset()
        {
            screenWidth = 1706;
            screenHeight = 960;
            isFullScreen = false;
            cursorShown = true;
            desktop = new Resolution(1706, 960);
        }
    }
}

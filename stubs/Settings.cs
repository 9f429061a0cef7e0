// Stand-in for the Unity engine: quality settings and the screen (plain; nothing is displayed).
using System;

namespace UnityEngine
{
    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2
    }

    // The player starts at the highest of Unity's six default levels (0 Very Low .. 5 Ultra).
    public static class QualitySettings
    {
        private const int LevelCount = 6;
        private static int s_Level;
        private static ShadowQuality s_Shadows;
        private static int s_AntiAliasing;
        private static int s_VSyncCount;
        private static int s_PixelLightCount;

        static QualitySettings()
        {
            ResetState();
        }

        public static void SetQualityLevel(int index)
        {
            // Only the level index changes, unlike Unity, where switching levels also applies that
            // level's shadows, anti-aliasing, vSync count and pixel light count.
            s_Level = Math.Clamp(index, 0, LevelCount - 1);
        }

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static ShadowQuality shadows
        {
            get { return s_Shadows; }
            set { s_Shadows = value; }
        }

        // MSAA samples: 0, 2, 4 or 8; other counts become the nearest allowed one below.
        public static int antiAliasing
        {
            get { return s_AntiAliasing; }
            set { s_AntiAliasing = value >= 8 ? 8 : value >= 4 ? 4 : value >= 2 ? 2 : 0; }
        }

        public static int vSyncCount
        {
            get { return s_VSyncCount; }
            set { s_VSyncCount = Math.Clamp(value, 0, 4); }
        }

        public static int pixelLightCount
        {
            get { return s_PixelLightCount; }
            set { s_PixelLightCount = Math.Max(0, value); }
        }

        internal static void ResetState()
        {
            s_Level = LevelCount - 1;
            s_Shadows = ShadowQuality.All;
            s_AntiAliasing = 0;
            s_VSyncCount = 1;
            s_PixelLightCount = 4;
        }
    }

    public static class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;
        private static bool s_FullScreen = true;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static bool fullScreen
        {
            get { return s_FullScreen; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            // The new size takes effect at once, unlike Unity, where a resolution switch happens
            // only after the current frame has finished.
            s_Width = width;
            s_Height = height;
            s_FullScreen = fullscreen;
        }

        internal static void ResetState()
        {
            s_Width = 1920;
            s_Height = 1080;
            s_FullScreen = true;
        }
    }
}

// Stand-in for Unity: Screen (a screen size that the host sets; nothing is shown).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Sizes change at once here; Unity applies a new resolution only when the current
            // frame ends.
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }
}

// Stand-in for UnityEngine's Screen (the engine is not available here): a fixed screen size in pixels.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 854; } }
        public static int height { get { return 480; } }
    }
}

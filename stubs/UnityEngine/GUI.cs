// Stand-in for UnityEngine's immediate-mode GUI (the engine is not available here): box text goes to the text screen, one line each.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Box(Rect position, string text)
        {
            foreach (string line in text.TrimEnd('\n').Split('\n')) Engine.AddScreenLine(line);
        }
    }
}

// Stand-in for UnityEngine's Rect (the engine is not available here): a screen rectangle from (x, y) with a width and height.
namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
}

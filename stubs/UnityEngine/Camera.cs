// Stand-in for UnityEngine's Camera (the engine is not available here): viewport, projection settings and ScreenToWorldPoint with real maths; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        Rect _rect = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera tagged "MainCamera" among the active scene objects.
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(_rect.x * Screen.width, _rect.y * Screen.height, _rect.width * Screen.width, _rect.height * Screen.height); }
            set { _rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public float aspect { get { Rect r = pixelRect; return r.width / r.height; } }

        // Screen pixels (x, y) and a distance z in front of the camera give a world point.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            float vx = (position.x - r.x) / r.width * 2f - 1f;
            float vy = (position.y - r.y) / r.height * 2f - 1f;
            float halfHeight = orthographic ? orthographicSize : position.z * (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0);
            Transform t = transform;
            return t.position + t.right * (vx * halfHeight * aspect) + t.up * (vy * halfHeight) + t.forward * position.z;
        }

        // The inverse: a world point gives screen pixels (x, y) and its distance z in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Transform t = transform;
            Vector3 d = position - t.position;
            float z = Vector3.Dot(d, t.forward);
            float halfHeight = orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0);
            float vx = Vector3.Dot(d, t.right) / (halfHeight * aspect), vy = Vector3.Dot(d, t.up) / halfHeight;
            return new Vector3(r.x + (vx + 1f) * 0.5f * r.width, r.y + (vy + 1f) * 0.5f * r.height, z);
        }
    }
}

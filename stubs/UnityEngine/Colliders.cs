// Stand-in for UnityEngine's colliders (the engine is not available here): sphere, box and capsule shapes placed in world space for the physics queries.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        /// <summary>
        /// A collider type that does not override this gives null here and so has no shape for the
        /// physics queries.
        /// </summary>
        internal virtual Shape GetShape() { return null; }

        internal static float MaxAbs(float a, float b) { return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b)); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.TransformPoint(center);
            return Shape.Capsule(this, c, c, radius * MaxAbs(s.x, MaxAbs(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 axis = Vector3.zero;
            axis[direction] = 1f;
            float r = radius * MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Mathf.Max(0f, height * Mathf.Abs(s[direction]) * 0.5f - r);
            Vector3 c = transform.TransformPoint(center);
            axis = transform.rotation * axis * half;
            return Shape.Capsule(this, c - axis, c + axis, r);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 half = Vector3.Scale(size * 0.5f, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return Shape.Box(this, transform.TransformPoint(center), transform.rotation, half);
        }
    }
}

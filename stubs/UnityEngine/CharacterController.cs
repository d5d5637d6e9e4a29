// Stand-in for UnityEngine's CharacterController (the engine is not available here): an upright capsule that Move sweeps against the other colliders, sliding along what it hits.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class ControllerColliderHit
    {
        public Collider collider;

        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class CharacterController : Collider
    {
        const float Skin = 0.08f;

        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public bool detectCollisions = true;

        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(center, s);
            float r = radius * MaxAbs(s.x, s.z);
            Vector3 half = Vector3.up * Mathf.Max(0f, height * Mathf.Abs(s.y) * 0.5f - r);
            return Shape.Capsule(this, c - half, c + half, r);
        }

        /// <summary>
        /// Move only slides. It makes at most four sweeps per call and neither climbs steps nor
        /// keeps to a slope limit, unlike Unity's controller with stepOffset and slopeLimit. Each
        /// collider hit is reported once, after the move, with only its collider set, where Unity
        /// also gives the point, normal and move direction.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            collisionFlags = CollisionFlags.None;
            if (motion.sqrMagnitude > 1e-12f)
            {
                Shape me = GetShape();
                List<Shape> others = Physics.Shapes(-1, false, me.mid, me.bound + motion.magnitude + Skin);
                others.RemoveAll(o => o.collider.gameObject == gameObject || (o.collider is CharacterController cc && !cc.detectCollisions));
                Vector3 rest = motion;
                for (int k = 0; k < 4 && rest.sqrMagnitude > 1e-12f; k++)
                {
                    float len = rest.magnitude, best = len;
                    Vector3 u = rest / len, n = Vector3.zero;
                    Shape hit = null;
                    foreach (Shape o in others)
                    {
                        float t = Physics.Sweep(me, u, len, o, Skin, out Vector3 on, out _);
                        if (t >= 0f && t < best)
                        {
                            best = t; hit = o; n = on;
                        }
                    }
                    transform.position += u * best;
                    me = GetShape();
                    if (hit == null)
                    {
                        break;
                    }
                    collisionFlags |= n.y > 0.7f ? CollisionFlags.Below : n.y < -0.7f ? CollisionFlags.Above : CollisionFlags.Sides;
                    if (!hits.Exists(h => ReferenceEquals(h.collider, hit.collider)))
                    {
                        hits.Add(new ControllerColliderHit { collider = hit.collider });
                    }
                    rest = u * (len - best);
                    rest -= n * Mathf.Min(0f, Vector3.Dot(rest, n));
                }
            }
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            foreach (ControllerColliderHit h in hits)
            {
                gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
            }
            return collisionFlags;
        }
    }
}

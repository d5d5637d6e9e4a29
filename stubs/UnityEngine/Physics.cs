// Stand-in for UnityEngine's Physics queries and trigger events (the engine is not available here): casts and overlaps against the colliders' world shapes, OnTriggerEnter once per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    // A collider in world space: a segment a-b widened by r (sphere, capsule), or an oriented box.
    internal class Shape
    {
        public Collider collider;
        public Vector3 a, b, mid, half;
        public float r, bound;
        public Quaternion rot, inv;
        public bool box;

        public static Shape Capsule(Collider c, Vector3 a, Vector3 b, float r)
        {
            return new Shape { collider = c, a = a, b = b, r = r, mid = (a + b) * 0.5f, bound = (b - a).magnitude * 0.5f + r };
        }

        public static Shape Box(Collider c, Vector3 center, Quaternion rot, Vector3 half)
        {
            return new Shape { collider = c, box = true, mid = center, rot = rot, inv = Quaternion.Inverse(rot), half = half, bound = half.magnitude };
        }

        // Signed distance from p to the surface (negative inside), and the outward normal there.
        public float Sdf(Vector3 p, out Vector3 n)
        {
            if (!box)
            {
                Vector3 ab = b - a;
                float t = ab.sqrMagnitude > 1e-10f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
                Vector3 d = p - (a + ab * t);
                float len = d.magnitude;
                n = len > 1e-6f ? d / len : Vector3.up;
                return len - r;
            }
            Vector3 q = inv * (p - mid);
            Vector3 e = new Vector3(Mathf.Abs(q.x) - half.x, Mathf.Abs(q.y) - half.y, Mathf.Abs(q.z) - half.z);
            if (e.x > 0f || e.y > 0f || e.z > 0f)
            {
                Vector3 o = new Vector3(Mathf.Max(e.x, 0f) * Mathf.Sign(q.x), Mathf.Max(e.y, 0f) * Mathf.Sign(q.y), Mathf.Max(e.z, 0f) * Mathf.Sign(q.z));
                float len = o.magnitude;
                n = rot * (o / len);
                return len;
            }
            int k = e.x >= e.y && e.x >= e.z ? 0 : e.y >= e.z ? 1 : 2;
            Vector3 ln = Vector3.zero;
            ln[k] = Mathf.Sign(q[k]);
            n = rot * ln;
            return e[k];
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        static List<(Collider, Collider)> _touching = new List<(Collider, Collider)>();

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, radius, direction, out hitInfo, maxDistance);
        }

        // The nearest collider that a sphere meets along direction; ones it starts inside are skipped.
        static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 u = direction.normalized;
            float len = Mathf.Min(maxDistance, 1e5f);
            Shape me = Shape.Capsule(null, origin, origin, radius);
            bool found = false;
            foreach (Shape o in Shapes(DefaultRaycastLayers, true, origin + u * (len * 0.5f), len * 0.5f + radius))
            {
                float t = Sweep(me, u, len, o, 0f, out Vector3 n, out Vector3 p);
                if (t >= 0f && (!found || t < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = p, normal = n, distance = t, collider = o.collider };
                }
            }
            return found;
        }

        // Enabled colliders on active objects in the layer mask whose bounds reach within range of mid.
        internal static List<Shape> Shapes(int layerMask, bool triggers, Vector3 mid, float range)
        {
            List<Shape> list = new List<Shape>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (!c.Live || (c.isTrigger && !triggers) || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Shape s = c.GetShape();
                if (s != null && (s.mid - mid).magnitude <= s.bound + range)
                {
                    list.Add(s);
                }
            }
            return list;
        }

        // Distance between the widened segment a-b and o (negative when they overlap); n is o's normal, p the point on o.
        // The distance to a convex shape is convex along the segment, so a ternary search finds the closest point.
        internal static float Distance(Vector3 a, Vector3 b, float r, Shape o, out Vector3 n, out Vector3 p)
        {
            Vector3 ab = b - a;
            float lo = 0f, hi = 1f;
            if (ab.sqrMagnitude > 1e-10f)
            {
                for (int i = 0; i < 30; i++)
                {
                    float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                    if (o.Sdf(a + ab * m1, out n) < o.Sdf(a + ab * m2, out n))
                    {
                        hi = m2;
                    }
                    else
                    {
                        lo = m1;
                    }
                }
            }
            Vector3 q = a + ab * ((lo + hi) * 0.5f);
            float d = o.Sdf(q, out n);
            p = q - n * d;
            return d - r;
        }

        // How far me moves along unit u (up to len) before it comes within gap of o, or -1: conservative advancement.
        // Contact at the start counts only when moving into o; shapes that me starts inside are ignored, so casts skip
        // them as the engine does and a controller placed overlapping something can walk out of it.
        internal static float Sweep(Shape me, Vector3 u, float len, Shape o, float gap, out Vector3 n, out Vector3 p)
        {
            float t = 0f;
            for (int i = 0; i < 64; i++)
            {
                float d = Distance(me.a + u * t, me.b + u * t, me.r, o, out n, out p) - gap;
                if (d < 1e-3f)
                {
                    return i == 0 && (Vector3.Dot(n, u) > -1e-4f || d + gap < 0f) ? -1f : t;
                }
                t += d;
                if (t > len)
                {
                    return -1f;
                }
            }
            n = p = Vector3.zero;
            return -1f;
        }

        // Called by the engine once a frame: a trigger and a CharacterController that start to overlap both get OnTriggerEnter.
        internal static void Simulate()
        {
            List<Shape> all = Shapes(-1, true, Vector3.zero, float.PositiveInfinity);
            List<(Collider, Collider)> now = new List<(Collider, Collider)>(), enter = new List<(Collider, Collider)>();
            foreach (Shape t in all)
            {
                if (!t.collider.isTrigger)
                {
                    continue;
                }
                foreach (Shape c in all)
                {
                    if (!(c.collider is CharacterController cc) || cc.isTrigger || !cc.detectCollisions || cc.gameObject == t.collider.gameObject
                        || Distance(c.a, c.b, c.r, t, out _, out _) >= 0f)
                    {
                        continue;
                    }
                    now.Add((t.collider, cc));
                    if (!_touching.Exists(e => ReferenceEquals(e.Item1, t.collider) && ReferenceEquals(e.Item2, cc)))
                    {
                        enter.Add((t.collider, cc));
                    }
                }
            }
            _touching = now;
            foreach ((Collider trigger, Collider other) in enter)
            {
                trigger.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                other.gameObject.SendMessage("OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}

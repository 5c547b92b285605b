// Stand-in for the Unity engine's 2D physics (not the engine itself): ray casts against circle and
// box colliders, and bodies that fall under gravity. See shared/DESIGN.md.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal virtual bool Hit(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal) { distance = 0; normal = Vector2.zero; return false; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Hit(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
        {
            var s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            Vector2 c = transform.TransformPoint(offset);
            Vector2 oc = origin - c;
            distance = 0; normal = -dir;
            if (oc.sqrMagnitude <= r * r) return true;
            float b = Vector2.Dot(oc, dir), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            if (disc < 0 || b > 0) return false;
            distance = -b - (float)Math.Sqrt(disc);
            normal = (origin + dir * distance - c).normalized;
            return true;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        // Slab test in the box's own (unrotated, unscaled) space, then back to world distance.
        internal override bool Hit(Vector2 origin, Vector2 dir, out float distance, out Vector2 normal)
        {
            Vector2 o = transform.InverseTransformPoint(origin), far = transform.InverseTransformPoint(origin + dir);
            Vector2 d = far - o, min = offset - size / 2, max = offset + size / 2;
            float tmin = 0, tmax = float.MaxValue; int axis = -1; float sign = 0;
            distance = 0; normal = -dir;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = i == 0 ? min.x : min.y, hi = i == 0 ? max.x : max.y;
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di, s = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0) return true;
            distance = tmin;
            Vector2 local = axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign);
            normal = ((Vector2)(transform.TransformPoint(offset + local) - transform.TransformPoint(offset))).normalized;
            return true;
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public float gravityScale = 1;
        public Vector2 velocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity);

        /// <summary>
        /// The default mask of -1 includes every layer, while Unity's default mask excludes the
        /// Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = -1)
        {
            var dir = direction.normalized;
            var best = new RaycastHit2D();
            float bestDistance = distance;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Hit(origin, dir, out float d, out Vector2 n) && d <= bestDistance && (best.collider == null || d < bestDistance))
                {
                    bestDistance = d;
                    best = new RaycastHit2D { collider = c, point = origin + dir * d, normal = n, distance = d };
                }
            }
            return best;
        }

        internal static void Step(float dt)
        {
            // Bodies here only gain velocity from gravity and move by it; unlike Unity, there is
            // no mass, drag or collision with colliders.
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>().Where(b => !b.isKinematic))
            {
                body.velocity += gravity * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
            }
        }
    }
}

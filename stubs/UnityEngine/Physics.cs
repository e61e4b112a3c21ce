// Stand-in for UnityEngine.Physics, Collider and BoxCollider: Raycast tests the ray against
// the enabled BoxColliders of active objects (the box placed by the object's transform).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // Distance along the world ray to where it enters this collider, or null.
        internal virtual float? Intersect(Ray ray) => null;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;

        internal override float? Intersect(Ray ray)
        {
            // The world ray in the box's local space keeps its parameter, so the entry distance
            // along the (unit) world direction is the same.
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            Vector3 min = center - size * 0.5f;
            Vector3 max = center + size * 0.5f;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                float lo = Math.Min(mins[i], maxs[i]), hi = Math.Max(mins[i], maxs[i]);
                if (Math.Abs(ds[i]) < 1e-12f)
                {
                    if (os[i] < lo || os[i] > hi)
                    {
                        return null;
                    }
                    continue;
                }
                float t1 = (lo - os[i]) / ds[i], t2 = (hi - os[i]) / ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            // As in Unity, a ray that starts inside the box does not hit it.
            return tMin <= tMax && tMin >= 0f ? tMin : null;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (Collider collider in Player.FindLive<Collider>())
            {
                if (!collider.enabled)
                {
                    continue;
                }
                float? distance = collider.Intersect(ray);
                if (distance.HasValue && distance.Value < best)
                {
                    best = distance.Value;
                    hitInfo = new RaycastHit { collider = collider };
                }
            }
            return hitInfo.collider != null;
        }
    }
}

// Stand-in for UnityEngine.Physics (engine): queries over enabled colliders on active objects, by their bounds (spheres exact).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly Vector3 defaultGravity = new Vector3(0f, -9.81f, 0f);
        public static Vector3 gravity { get; set; } = defaultGravity;
        public static bool queriesHitTriggers { get; set; } = true;

        static Physics() { EngineHost.OnReset += () => { gravity = defaultGravity; queriesHitTriggers = true; }; }

        // Enabled colliders on active objects.
        internal static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        static List<Collider> Query(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var list = Live();
            list.RemoveAll(c => (layerMask & (1 << c.gameObject.layer)) == 0 || (!triggers && c.isTrigger));
            return list;
        }

        /// <summary>
        /// Colliders other than spheres are tested by their world axis-aligned bounds, so a turned
        /// box or a capsule overlaps from farther away than in Unity, which tests the real shape.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<Collider>();
            foreach (Collider c in Query(layerMask, queryTriggerInteraction))
                if (SqrDistance(c, position) <= radius * radius) hits.Add(c);
            return hits.ToArray();
        }

        // Nearest hit along the ray; colliders the ray starts inside are not hit (as in Unity).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool found = false;
            // Colliders other than spheres are hit on their world bounds, so the distance, point
            // and axis-aligned normal can differ from Unity's, which reports the real surface of a
            // turned box, capsule or mesh.
            foreach (Collider c in Query(layerMask, queryTriggerInteraction))
            {
                if (!Cast(c, origin, dir, 0f, out float t, out Vector3 n) || t > maxDistance || (found && t >= hitInfo.m_Distance)) continue;
                found = true;
                hitInfo = new RaycastHit { m_Collider = c, m_Distance = t, m_Normal = n, m_Point = origin + dir * t };
            }
            return found;
        }

        // Every collider the sphere touches along the sweep; ones overlapping at the start come with
        // distance 0, point zero and normal against the sweep (as in Unity).
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (Collider c in Query(layerMask, queryTriggerInteraction))
            {
                if (SqrDistance(c, origin) <= radius * radius)
                    hits.Add(new RaycastHit { m_Collider = c, m_Distance = 0f, m_Normal = -dir, m_Point = Vector3.zero });
                else if (dir != Vector3.zero && Cast(c, origin, dir, radius, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { m_Collider = c, m_Distance = t, m_Normal = n, m_Point = c.ClosestPoint(origin + dir * t) });
            }
            return hits.ToArray();
        }

        internal static float SqrDistance(Collider c, Vector3 p)
        {
            if (c.IsSphere(out Vector3 center, out float r)) { float d = Mathf.Max(0f, (p - center).magnitude - r); return d * d; }
            return c.bounds.SqrDistance(p);
        }

        // Entry distance of a ray (unit dir) into the collider grown by pad; false when it misses
        // or starts inside.
        static bool Cast(Collider c, Vector3 o, Vector3 d, float pad, out float t, out Vector3 normal)
        {
            t = 0f; normal = Vector3.zero;
            if (c.IsSphere(out Vector3 center, out float r))
            {
                r += pad;
                Vector3 oc = o - center;
                float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r;
                if (cc <= 0f) return false;
                float disc = b * b - cc;
                if (b > 0f || disc < 0f) return false;
                t = -b - Mathf.Sqrt(disc);
                normal = (o + d * t - center).normalized;
                return true;
            }
            Bounds box = c.bounds;
            // Growing the extents by the radius gives the box square edges and corners, so a
            // sphere swept close past a corner is reported as a hit where Unity's rounded sweep
            // would miss.
            box.extents += new Vector3(pad, pad, pad);
            if (box.Contains(o)) return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = 0;
            Vector3 lo = box.min, hi = box.max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            t = tmin;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }
    }
}

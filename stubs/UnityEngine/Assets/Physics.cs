// Stand-in for UnityEngine's Physics: rays and shape casts tested against every enabled, active collider's world
// bounds (axis-aligned boxes), with layer masks; a cast shape is swept as the box that bounds it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Cast(origin, direction, Vector3.zero, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, Vector3.zero, maxDistance, layerMask).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, Vector3.zero, maxDistance, layerMask).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, new Vector3(radius, radius, radius), maxDistance, layerMask).ToArray();
        }

        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 half = (Vector3.Max(point1, point2) - Vector3.Min(point1, point2)) * 0.5f + new Vector3(radius, radius, radius);
            return Cast((point1 + point2) * 0.5f, direction, half, maxDistance, layerMask).ToArray();
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            Vector3 half = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Vector3.zero;
                axis[i] = halfExtents[i];
                axis = orientation * axis;
                half += new Vector3(Math.Abs(axis.x), Math.Abs(axis.y), Math.Abs(axis.z));
            }
            return Cast(center, direction, half, maxDistance, layerMask).ToArray();
        }

        internal static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.bounds.extents != Vector3.zero)
                    list.Add(c);
            }
            return list;
        }

        // Sweeps a box of half size `half` (zero for a ray) from origin; hits sorted by distance. A ray starting inside
        // a collider misses it; a cast starting inside reports it at distance 0 with point zero, as Unity does.
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 half, float maxDistance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            bool isRay = half == Vector3.zero;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Bounds b = c.bounds;
                Bounds grown = new Bounds(b.center, b.size + half * 2f);
                float distance;
                if (!grown.IntersectRay(ray, out distance) || distance > maxDistance || (isRay && distance < 0f))
                    continue;
                RaycastHit hit = new RaycastHit { collider = c, distance = Math.Max(distance, 0f) };
                if (distance >= 0f)
                    hit.point = Vector3.Min(Vector3.Max(ray.GetPoint(distance), b.min), b.max);
                hits.Add(hit);
            }
            // Every "All" query here comes back nearest first, while Unity's RaycastAll and
            // shape-cast "All" results have no set order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }
}

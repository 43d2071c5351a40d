// Stand-in for UnityEngine's Collider and its Box, Sphere, Capsule and Mesh kinds: shape settings and world bounds
// (the local shape's box carried through the transform) for the stand-in Physics.
using System;

namespace UnityEngine
{
    /// <summary>
    /// This class holds only shape settings and bounds, whereas Unity's Collider also has Raycast,
    /// ClosestPoint and attachedRigidbody.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        // The world box around the local box (center, size) of t.
        internal static Bounds LocalBoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(t.TransformPoint(center + Vector3.Scale(corner, size)));
            }
            return b;
        }

        internal static Vector3 CapsuleSize(float radius, float height, int direction)
        {
            Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
            size[direction] = Math.Max(height, radius * 2f);
            return size;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get { return LocalBoxBounds(transform, center, size); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        public override Bounds bounds
        {
            get { return LocalBoxBounds(transform, center, CapsuleSize(radius, height, direction)); }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        public override Bounds bounds
        {
            get { return sharedMesh == null ? base.bounds : LocalBoxBounds(transform, sharedMesh.bounds.center, sharedMesh.bounds.size); }
        }
    }
}

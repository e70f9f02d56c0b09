// Stand-in for the Unity engine (headless): colliders and their world bounds (empty while disabled or inactive; no physics simulation).
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return new Bounds();
                }
                var half = size * 0.5f;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3(center.x + ((i & 1) == 0 ? -half.x : half.x),
                        center.y + ((i & 2) == 0 ? -half.y : half.y), center.z + ((i & 4) == 0 ? -half.z : half.z));
                    var p = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                var result = new Bounds((min + max) * 0.5f, max - min);
                // A box with zero depth gets endless depth here, while Unity's bounds of such a
                // box stay flat along z.
                if (size.z == 0)
                {
                    result.extents.z = float.PositiveInfinity;
                }
                return result;
            }
        }
    }

    public abstract class Collider2D : Component
    {
        public bool enabled { get; set; } = true;

        public abstract Bounds bounds { get; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return new Bounds();
                }
                var scale = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
                var result = new Bounds(transform.position, new Vector3(r * 2, r * 2, 0));
                result.extents.z = float.PositiveInfinity;
                return result;
            }
        }
    }
}

// Stand-in for Unity's physics: sphere and 2D circle/polygon colliders as plain shapes, with the
// overlap and cast queries the scripts make. Nothing moves by physics; Rigidbody only holds state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        internal virtual float WorldRadius => 0f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var hits = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                // Only the collider's transform position counts here. A SphereCollider's center
                // offset is not modelled, and any collider other than a sphere is treated as a
                // point with radius zero, while Unity tests the real shapes.
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
                    && (c.transform.position - position).magnitude <= radius + c.WorldRadius)
                {
                    hits.Add(c);
                }
            }
            return hits.ToArray();
        }
    }

    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // The circle used for casts: the bounds' centre and half diagonal, unless the shape is a circle.
        internal virtual Vector2 Centre => bounds.center;

        internal virtual float Radius
        {
            get
            {
                var e = bounds.extents;
                return (float)Math.Sqrt(e.x * e.x + e.y * e.y);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Bounds bounds => new Bounds(transform.position, new Vector3(2f * Radius, 2f * Radius, 0f));

        internal override float Radius
        {
            get
            {
                var s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        // Shared with a prefab's clones until changed, as Instantiate copies the reference.
        [SerializeField] private Vector2[][] _paths = new Vector2[0][];

        public int pathCount
        {
            get => _paths.Length;
            set => Array.Resize(ref _paths, value);
        }

        public void SetPath(int index, Vector2[] points)
        {
            _paths = (Vector2[][])_paths.Clone();
            _paths[index] = (Vector2[])points.Clone();
        }

        public override Bounds bounds
        {
            get
            {
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                foreach (var path in WorldPaths())
                {
                    foreach (var p in path)
                    {
                        minX = Math.Min(minX, p.x);
                        minY = Math.Min(minY, p.y);
                        maxX = Math.Max(maxX, p.x);
                        maxY = Math.Max(maxY, p.y);
                    }
                }
                return new Bounds(new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, transform.position.z),
                    new Vector3(maxX - minX, maxY - minY, 0f));
            }
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            // The contactFilter argument is ignored, so triggers, layers and depth are never
            // filtered as Unity would filter them.
            var mine = WorldPaths();
            var count = 0;
            foreach (var other in Object.FindObjectsOfType<Collider2D>())
            {
                if (count == results.Length)
                {
                    break;
                }
                if (other != this && other.isActiveAndEnabled && Touches(mine, other))
                {
                    results[count++] = other;
                }
            }
            return count;
        }

        private List<Vector2[]> WorldPaths()
        {
            var world = new List<Vector2[]>();
            foreach (var path in _paths)
            {
                var w = new Vector2[path.Length];
                for (var i = 0; i < w.Length; i++)
                {
                    w[i] = transform.TransformPoint(path[i]);
                }
                world.Add(w);
            }
            return world;
        }

        private static bool Touches(List<Vector2[]> mine, Collider2D other)
        {
            if (other is PolygonCollider2D polygon)
            {
                var theirs = polygon.WorldPaths();
                foreach (var a in mine)
                {
                    foreach (var b in theirs)
                    {
                        if (a.Length > 0 && b.Length > 0 && (Inside(a[0], b) || Inside(b[0], a) || EdgesCross(a, b)))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            var centre = other.Centre;
            var radius = other.Radius;
            foreach (var path in mine)
            {
                if (Inside(centre, path))
                {
                    return true;
                }
                for (var i = 0; i < path.Length; i++)
                {
                    if (SegmentDistance(centre, path[i], path[(i + 1) % path.Length]) <= radius)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // Even-odd rule: a ray to the right crosses the outline an odd number of times.
        private static bool Inside(Vector2 p, Vector2[] path)
        {
            var inside = false;
            for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
            {
                var a = path[i];
                var b = path[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static bool EdgesCross(Vector2[] a, Vector2[] b)
        {
            for (var i = 0; i < a.Length; i++)
            {
                for (var j = 0; j < b.Length; j++)
                {
                    var p = a[i];
                    var q = a[(i + 1) % a.Length];
                    var r = b[j];
                    var s = b[(j + 1) % b.Length];
                    if (Cross(p, q, r) * Cross(p, q, s) <= 0 && Cross(r, s, p) * Cross(r, s, q) <= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static float Cross(Vector2 o, Vector2 a, Vector2 b)
        {
            return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
        }

        private static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            float dx = b.x - a.x, dy = b.y - a.y;
            var lengthSq = dx * dx + dy * dy;
            var t = lengthSq > 0f ? Math.Clamp(((p.x - a.x) * dx + (p.y - a.y) * dy) / lengthSq, 0f, 1f) : 0f;
            float ex = a.x + t * dx - p.x, ey = a.y + t * dy - p.y;
            return (float)Math.Sqrt(ex * ex + ey * ey);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useDepth;
        public bool useLayerMask;
        public bool useNormalAngle;
        public bool useOutsideDepth;
        public bool useOutsideNormalAngle;
    }

    public static class Physics2D
    {
        // Bounds here are read from the transform each time, so there is nothing to sync.
        public static void SyncTransforms()
        {
        }

        // A circle swept from origin along direction without end: every collider it touches, seen as a
        // circle (polygons by their bounds), including one touching it at the origin already.
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            // Unity sorts the hits by distance and fills in point, normal and distance. Here they
            // come in find order with only collider set, and there is no layer mask or distance
            // limit.
            var length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            float dx = length > 0f ? direction.x / length : 0f, dy = length > 0f ? direction.y / length : 0f;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                var centre = c.Centre;
                var t = Math.Max(0f, (centre.x - origin.x) * dx + (centre.y - origin.y) * dy);
                float ex = origin.x + t * dx - centre.x, ey = origin.y + t * dy - centre.y;
                if (c.isActiveAndEnabled && Math.Sqrt(ex * ex + ey * ey) <= radius + c.Radius)
                {
                    hits.Add(new RaycastHit2D { collider = c });
                }
            }
            return hits.ToArray();
        }
    }

    public enum ForceMode
    {
        /// <summary>
        /// Only Impulse exists here, out of Unity's four force modes.
        /// </summary>
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;

        internal Vector3 Velocity { get; private set; }

        // Mass 1: an impulse changes the velocity by the force; nothing integrates it.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            Velocity += force;
        }
    }

    public class Collision
    {
        public Collider collider;
    }
}

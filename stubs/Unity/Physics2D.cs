// Stand-in for Unity's 2D physics as the game uses it: polygon and box colliders in their object's
// space, Rigidbody2D.simulated, and Physics2D.CircleCastAll with a zero direction, which returns every
// enabled collider (active in the hierarchy, its body simulated) that the circle touches, in world space.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal abstract IEnumerable<Vector2[]> LocalPolygons();

        internal bool Simulated
        {
            get
            {
                var body = GetComponentInParent<Rigidbody2D>();
                return body == null || body.simulated;
            }
        }

        /// <summary>The closest point of this collider to p, in world space; p itself when inside.</summary>
        internal bool Touches(Vector2 center, float radius, out Vector2 point)
        {
            point = center;
            float best = float.MaxValue;
            foreach (var local in LocalPolygons())
            {
                var poly = local.Select(v => (Vector2)transform.TransformPoint(v + offset)).ToArray();
                if (poly.Length < 3) continue;
                if (Inside(poly, center)) { point = center; return true; }
                for (int i = 0; i < poly.Length; i++)
                {
                    var c = Closest(poly[i], poly[(i + 1) % poly.Length], center);
                    float d = (c - center).magnitude;
                    if (d < best) { best = d; point = c; }
                }
            }
            return best <= radius;
        }

        static bool Inside(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) &&
                    p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        static Vector2 Closest(Vector2 a, Vector2 b, Vector2 p)
        {
            var ab = b - a;
            float t = ab.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return a + ab * t;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        public int pathCount = 1;
        [SerializeField] List<Vector2[]> paths = new List<Vector2[]>();

        public Vector2[] GetPath(int index) => index == 0 && paths.Count == 0 ? points : paths[index];
        public void SetPath(int index, Vector2[] path)
        {
            while (paths.Count <= index) paths.Add(new Vector2[0]);
            paths[index] = path;
            if (index == 0) points = path;
            pathCount = paths.Count;
        }

        internal override IEnumerable<Vector2[]> LocalPolygons()
        {
            if (paths.Count == 0) yield return points;
            else foreach (var p in paths) yield return p;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override IEnumerable<Vector2[]> LocalPolygons()
        {
            var h = size * 0.5f;
            yield return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
        }
    }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
    }

    public static class Physics2D
    {
        /// <summary>
        /// This stub ignores direction and tests only the circle at origin, as if the cast had no
        /// length. Unity instead sweeps the circle along direction up to an unlimited default
        /// distance. It also applies the default raycast layer mask, which this stub does not.
        /// </summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && c.gameObject.activeInHierarchy && c.Simulated && c.Touches(origin, radius, out var point))
                    hits.Add(new RaycastHit2D { collider = c, point = point });
            return hits.ToArray();
        }
    }
}

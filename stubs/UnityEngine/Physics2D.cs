// Stand-ins for Unity's 2D colliders: a box collider's world bounds come from its transform and size
// (rotation ignored); Physics2D finds the live, enabled colliders under a point.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override bool OverlapPoint(Vector2 point)
        {
            Vector3 centre = transform.position;
            Vector3 scale = transform.lossyScale;
            return System.Math.Abs(point.x - centre.x) <= System.Math.Abs(size.x * scale.x) / 2f
                && System.Math.Abs(point.y - centre.y) <= System.Math.Abs(size.y * scale.y) / 2f;
        }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            var found = new List<Collider2D>();
            foreach (GameObject root in Engine.Roots.ToArray())
            {
                foreach (Collider2D c in root.GetComponentsInChildren<Collider2D>())
                {
                    if (c.enabled && c.OverlapPoint(point)) found.Add(c);
                }
            }
            return found.ToArray();
        }
    }
}

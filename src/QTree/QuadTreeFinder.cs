/*
 * Finds the match's entities inside a circle or a square or rectangle on the ground plane,
 * checking every entity EntityManager holds by its x,z position. The Vector2's y holds the z
 * coordinate. Each call returns a new list, empty when nothing is inside.
 */
using System.Collections.Generic;
using System.Linq;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace QTree
{
    /// <summary>Finds the entities of the match by where the map's tree holds them (x, z).</summary>
    public static class QuadTreeFinder
    {
        public static List<Entity> FindCircle(Vector2 center, float radius)
        {
            // Squared distances avoid a root; an entity exactly on the edge counts as inside.
            return Find(p => (p - center).sqrMagnitude <= radius * radius);
        }

        public static List<Entity> FindRect(Vector2 center, float halfSize)
        {
            // A square of side 2 * halfSize around the center, edges included.
            return Find(p => Mathf.Abs(p.x - center.x) <= halfSize && Mathf.Abs(p.y - center.y) <= halfSize);
        }

        public static List<Entity> FindRect(float x, float z, float width, float height)
        {
            // x, z is the corner with the smallest values; width and height extend from it, edges
            // included.
            return Find(p => p.x >= x && p.x <= x + width && p.y >= z && p.y <= z + height);
        }

        private static List<Entity> Find(System.Func<Vector2, bool> inside)
        {
            return Singleton<EntityManager>.instance.Entities.Where(e => inside(e.QuadTreePosition)).ToList();
        }
    }
}

// Stand-in for the Unity engine's colliders, raycasts and camera rays: colliders are axis-aligned
// boxes at their object's position; a camera looks straight down, so a screen point is a world x, z.
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        public override Bounds bounds
        {
            get { return new Bounds(transform.position + center, new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius)); }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled collider of an active object along the ray, skipping colliders that hold
        /// the ray's origin.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default(RaycastHit);
            float best = float.MaxValue;
            foreach (Collider c in Engine.components.OfType<Collider>().ToList())
            {
                if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy)
                    continue;
                Bounds b = c.bounds;
                if (b.Contains(ray.origin))
                    continue;
                float d = b.IntersectRay(ray);
                if (d >= 0 && d <= maxDistance && d < best)
                {
                    best = d;
                    hit = new RaycastHit { collider = c };
                }
            }
            return hit.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>A ray straight down from (p.x, the camera's height, p.y).</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(new Vector3(p.x, transform.position.y, p.y), -Vector3.up);
        }

        /// <summary>The camera that mouse events look through: the first active one.</summary>
        internal static Camera First
        {
            get { return Engine.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled); }
        }
    }
}

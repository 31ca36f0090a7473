// Stands in for the Unity engine: box colliders, layers, rays and the camera's ray; no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A box around its object's position, turned by nothing.
    /// </summary>
    public class Collider : Component
    {
        public Vector3 center, size = Vector3.one;
        public bool isTrigger;
        public Bounds bounds => new Bounds(transform.position + center, size);
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 min => center - size * 0.5f;
        public Vector3 max => center + size * 0.5f;

        public bool Intersects(Bounds other) =>
            min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y && min.z <= other.max.z && max.z >= other.min.z;
    }

    public struct LayerMask
    {
        public int value;

        /// <summary>
        /// The project's layers by index, as its settings name them.
        /// </summary>
        public static string[] names = { "Default" };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest box on the mask's layers that the ray enters within maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool hit = false;
            foreach (Collider collider in OnLayers(layerMask))
            {
                Bounds box = collider.bounds;
                float near = 0, far = maxDistance;
                for (int axis = 0; axis < 3; axis++)
                {
                    float t1 = (box.min[axis] - ray.origin[axis]) / ray.direction[axis];
                    float t2 = (box.max[axis] - ray.origin[axis]) / ray.direction[axis];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (near <= far)
                {
                    hit = true;
                    maxDistance = near;
                    hitInfo.point = ray.origin + ray.direction * near;
                }
            }
            return hit;
        }

        /// <summary>
        /// The boxes on the mask's layers that touch the sphere, up to the array's length.
        /// </summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int count = 0;
            foreach (Collider collider in OnLayers(layerMask))
            {
                Bounds box = collider.bounds;
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, box.min.x, box.max.x), Mathf.Clamp(position.y, box.min.y, box.max.y), Mathf.Clamp(position.z, box.min.z, box.max.z));
                if (count < results.Length && (closest - position).sqrMagnitude <= radius * radius)
                    results[count++] = collider;
            }
            return count;
        }

        private static List<Collider> OnLayers(int layerMask) => Engine.All<Collider>().FindAll(c => (layerMask & 1 << c.gameObject.layer) != 0);
    }

    /// <summary>
    /// Looks along its rotated z axis; fieldOfView spans Screen.height.
    /// </summary>
    public class Camera : Component
    {
        public float fieldOfView = 60;

        public Ray ScreenPointToRay(Vector3 pixel)
        {
            float half = Screen.height / 2f, tan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            Vector3 direction = new Vector3((pixel.x - Screen.width / 2f) / half * tan, (pixel.y - half) / half * tan, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }
    }

    public static class Screen
    {
        public static int width = 800, height = 600;
    }
}

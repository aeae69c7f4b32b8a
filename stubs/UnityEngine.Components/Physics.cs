// Stand-in for the Unity engine's physics components and queries: state only, no simulation; Raycast and OverlapSphere
// test the colliders of the active objects by simple shapes (engine host, not rebuilt).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public enum CollisionDetectionMode2D { Discrete }

    public enum RigidbodyConstraints2D { None }

    // An impulse changes the velocity of the body (of unit mass) at once; nothing moves the body, as no simulation runs.
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            if (isKinematic) return;
            // Adds the force straight to velocity and ignores position, so angularVelocity never
            // changes; Unity divides by mass and also spins the body by the torque of a force
            // applied away from its center of mass.
            velocity += force;
        }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    // Built by whoever drives the engine when it raises OnCollisionEnter/Stay/Exit.
    public class Collision
    {
        public Collision(Collider collider, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.contacts = contacts;
        }

        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    // Each collider is a shape: a BoxCollider its box (center, size) under its object's position, rotation and scale, a
    // SphereCollider a sphere of its radius at the object's position, scaled by the largest scale, any other collider a
    // sphere of SmallRadius. Triggers count, as in Unity's default; like Unity, a ray misses a shape it starts inside.
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        const float SmallRadius = 0.5f;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            foreach (Collider c in Colliders(layerMask))
            {
                float distance;
                Vector3 normal;
                if (Hit(c, ray, out distance, out normal) && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                    hitInfo = new RaycastHit(ray.origin + ray.direction * distance, normal, distance, c);
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                Vector3 center, half;
                Quaternion rotation;
                float r;
                if (Box(c, out center, out half, out rotation))
                {
                    Vector3 p = Quaternion.Inverse(rotation) * (position - center);
                    Vector3 closest = new Vector3(Mathf.Clamp(p.x, -half.x, half.x), Mathf.Clamp(p.y, -half.y, half.y), Mathf.Clamp(p.z, -half.z, half.z));
                    if ((p - closest).sqrMagnitude <= radius * radius) found.Add(c);
                }
                else
                {
                    Sphere(c, out center, out r);
                    if ((position - center).sqrMagnitude <= (radius + r) * (radius + r)) found.Add(c);
                }
            }
            return found.ToArray();
        }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
            }
        }

        static bool Box(Collider c, out Vector3 center, out Vector3 half, out Quaternion rotation)
        {
            BoxCollider box = c as BoxCollider;
            center = half = Vector3.zero;
            rotation = Quaternion.identity;
            if (box == null) return false;
            center = box.transform.TransformPoint(box.center);
            Vector3 size = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
            half = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
            rotation = box.transform.rotation;
            return true;
        }

        static void Sphere(Collider c, out Vector3 center, out float radius)
        {
            center = c.transform.position;
            SphereCollider sphere = c as SphereCollider;
            Vector3 scale = c.transform.lossyScale;
            radius = sphere != null ? sphere.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)) : SmallRadius;
        }

        static bool Hit(Collider c, Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 center, half;
            Quaternion rotation;
            float radius;
            distance = 0f;
            normal = Vector3.zero;
            if (Box(c, out center, out half, out rotation))
            {
                Quaternion inverse = Quaternion.Inverse(rotation);
                float[] o = Axes(inverse * (ray.origin - center)), d = Axes(inverse * ray.direction), h = Axes(half);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Abs(d[i]) < 1e-6f)
                    {
                        if (Mathf.Abs(o[i]) > h[i]) return false;
                        continue;
                    }
                    float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                    if (Mathf.Min(t1, t2) > enter) { enter = Mathf.Min(t1, t2); axis = i; }
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (axis < 0 || enter < 0f || enter > exit) return false;
                float[] n = new float[3];
                n[axis] = d[axis] > 0f ? -1f : 1f;
                distance = enter;
                normal = rotation * new Vector3(n[0], n[1], n[2]);
                return true;
            }
            Sphere(c, out center, out radius);
            Vector3 oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction), inside = oc.sqrMagnitude - radius * radius, disc = b * b - inside;
            if (inside <= 0f || disc < 0f) return false;
            distance = -b - Mathf.Sqrt(disc);
            if (distance < 0f) return false;
            normal = (ray.origin + ray.direction * distance - center).normalized;
            return true;
        }

        static float[] Axes(Vector3 v)
        {
            return new[] { v.x, v.y, v.z };
        }
    }

    // Moves by what it is given, as a controller with nothing in its way.
    public class CharacterController : Collider
    {
        public Vector3 velocity { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            // Always None here, even when the motion goes into ground or a wall; Unity's
            // CharacterController stops at colliders and reports Below, Sides or Above in these
            // flags.
            return CollisionFlags.None;
        }
    }

    public enum CollisionFlags { None }
}

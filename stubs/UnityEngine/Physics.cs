// Stand-in for Unity's physics: colliders are world-aligned boxes scaled by the transform; raycasts
// hit the colliders of active objects whose layer is in the mask, nearest first. Each step moves each
// non-kinematic body by its velocity (no gravity) and lets a body that moves down onto the top of a
// collider rest there; there is no other collision response. A body's collider that starts to overlap
// another collider sends OnCollisionEnter to the body's object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Transform transform => collider.transform;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Vector3 min => center - size / 2;
        public Vector3 max => center + size / 2;

        public bool Intersects(Bounds other) =>
            min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y
            && min.z <= other.max.z && max.z >= other.min.z;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public enum QueryTriggerInteraction { Ignore }
    public enum ForceMode { Impulse }

    public class Collision
    {
        public Vector3 impulse;
    }

    public abstract class Collider : Component
    {
        public Vector3 center;
        protected abstract Vector3 Size { get; }

        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds
                {
                    center = transform.TransformPoint(center),
                    size = Vector3.Scale(Size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)))
                };
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        protected override Vector3 Size => size;
    }

    public class CapsuleCollider : Collider
    {
        public float height = 2, radius = 0.5f;
        protected override Vector3 Size => new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1;
        public bool isKinematic;

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<Collider, Vector3> lastCenter = new Dictionary<Collider, Vector3>();

        internal static void Clear()
        {
            touching.Clear();
            lastCenter.Clear();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query = QueryTriggerInteraction.Ignore)
        {
            var hits = RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray, out _, maxDistance, layerMask);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Engine.Live<Collider>().Where(c => (layerMask >> c.gameObject.layer & 1) != 0))
            {
                if (Cast(c.bounds, origin, d, out var hit) && hit.distance <= maxDistance)
                {
                    hit.collider = c;
                    hits.Add(hit);
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // Slab test; as in Unity, a ray that starts inside a collider does not hit it.
        static bool Cast(Bounds b, Vector3 origin, Vector3 d, out RaycastHit hit)
        {
            hit = default;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (origin[i] < b.min[i] || origin[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    axis = i;
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0) return false;
            var normal = new float[3];
            normal[axis] = -Math.Sign(d[axis]);
            hit.distance = near;
            hit.point = origin + d * near;
            hit.normal = new Vector3(normal[0], normal[1], normal[2]);
            return true;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var colliders = Engine.Live<Collider>().ToArray();
            var bodies = Engine.Live<Rigidbody>().ToArray();
            foreach (var body in bodies.Where(b => !b.isKinematic))
            {
                var own = body.GetComponent<Collider>();
                float bottom = own != null ? own.bounds.min.y : 0;
                body.transform.position += body.velocity * dt;
                if (own == null || body.velocity.y >= 0) continue;
                foreach (var other in colliders.Where(o => !o.transform.IsChildOf(body.transform)))
                {
                    var top = other.bounds.max.y;
                    if (bottom >= top - 1e-4f && own.bounds.min.y < top && own.bounds.Intersects(other.bounds))
                    {
                        body.transform.position += Vector3.up * (top - own.bounds.min.y);
                        body.velocity = new Vector3(body.velocity.x, 0, body.velocity.z);
                    }
                }
            }
            var now = new HashSet<(Collider, Collider)>();
            // Kinematic bodies are checked too, and only the body's object is told. Unity sends
            // OnCollisionEnter to both objects, and sends none for a kinematic body against a
            // static collider.
            foreach (var body in bodies)
            {
                var own = body.GetComponent<Collider>();
                if (own == null) continue;
                foreach (var other in colliders.Where(o => !o.transform.IsChildOf(body.transform) && own.bounds.Intersects(o.bounds)))
                {
                    now.Add((own, other));
                    if (touching.Contains((own, other))) continue;
                    var collision = new Collision { impulse = (Velocity(own, dt) - Velocity(other, dt)) * body.mass };
                    foreach (var script in body.gameObject.components.OfType<MonoBehaviour>().ToArray())
                    {
                        Engine.Send(script, "OnCollisionEnter", collision);
                    }
                }
            }
            touching = now;
            lastCenter.Clear();
            foreach (var c in colliders) lastCenter[c] = c.bounds.center;
        }

        static Vector3 Velocity(Collider c, float dt) =>
            lastCenter.TryGetValue(c, out var last) ? (c.bounds.center - last) / dt : Vector3.zero;
    }
}

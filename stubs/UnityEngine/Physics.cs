// Stand-in for the Unity engine's physics, kept plain: box colliders whose world bounds follow the
// transform, rigidbodies moved by their velocity (gravity, drag, constraints), collision messages
// for overlapping boxes, and the ray, box-cast and box-check queries. No collision response.
// Unity is not on these machines.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126,
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public RigidbodyConstraints constraints;

        /// <summary>Pushes away from the point, weaker with distance, nothing past the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            // upwardsModifier is ignored in this stub, unlike Unity, which lowers the explosion
            // point by it so that the push tilts upward.
            Vector3 d = transform.position - explosionPosition;
            float dist = d.magnitude;
            if (dist > explosionRadius)
                return;
            Vector3 dir = dist > 1e-4f ? d / dist : Vector3.up;
            float force = explosionForce * (1f - dist / explosionRadius);
            velocity += dir * (force / mass * Physics.FixedStep);
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>The world box around the rotated and scaled collider; empty, as in Unity, while it is off.</summary>
        public override Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                    return new Bounds();
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size * 0.5f,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.TransformPoint(corner);
                    for (int k = 0; k < 3; k++)
                    {
                        min[k] = Math.Min(min[k], w[k]);
                        max[k] = Math.Max(max[k], w[k]);
                    }
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
    }

    public static class Physics
    {
        /// <summary>The step that an AddExplosionForce impulse is spread over, as Unity's fixed step.</summary>
        public const float FixedStep = 0.02f;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.SceneObjects)
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is Collider col && col.enabled && !col.isDestroyed)
                            list.Add(col);
            return list;
        }

        internal static void Step(float dt)
        {
            var all = Colliders();
            // No angular velocity is kept, so the FreezeRotation flags change nothing in this
            // stub.
            foreach (var go in Engine.SceneObjects)
            {
                var rb = go.GetComponent<Rigidbody>();
                if (rb == null || rb.isKinematic || !go.activeInHierarchy)
                    continue;
                if (rb.useGravity)
                    rb.velocity += gravity * dt;
                rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
                if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) rb.velocity.x = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) rb.velocity.y = 0;
                if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) rb.velocity.z = 0;
                go.transform.position += rb.velocity * dt;
            }

            var solid = all.Where(c => !c.isTrigger).Select(c => (col: c, box: c.bounds, body: c.attachedRigidbody)).ToList();
            var now = new Dictionary<(Collider, Collider), Vector3>();
            for (int i = 0; i < solid.Count; i++)
            {
                if (solid[i].body == null)
                    continue;
                for (int j = 0; j < solid.Count; j++)
                {
                    if (i == j || (solid[j].body != null && j < i) || solid[i].body == solid[j].body)
                        continue;
                    Bounds b1 = solid[i].box, b2 = solid[j].box;
                    if (!b1.Intersects(b2))
                        continue;
                    Vector3 lo = new Vector3(Math.Max(b1.min.x, b2.min.x), Math.Max(b1.min.y, b2.min.y), Math.Max(b1.min.z, b2.min.z));
                    Vector3 hi = new Vector3(Math.Min(b1.max.x, b2.max.x), Math.Min(b1.max.y, b2.max.y), Math.Min(b1.max.z, b2.max.z));
                    now[(solid[i].col, solid[j].col)] = (lo + hi) * 0.5f;
                }
            }
            foreach (var contact in now)
            {
                var pair = contact.Key;
                string message = touching.Contains(pair) ? "OnCollisionStay" : "OnCollisionEnter";
                Notify(pair.Item1, pair.Item2, message, contact.Value);
                Notify(pair.Item2, pair.Item1, message, contact.Value);
            }
            foreach (var pair in touching)
                if (!now.ContainsKey(pair) && !pair.Item1.isDestroyed && !pair.Item2.isDestroyed)
                {
                    Notify(pair.Item1, pair.Item2, "OnCollisionExit", Vector3.zero);
                    Notify(pair.Item2, pair.Item1, "OnCollisionExit", Vector3.zero);
                }
            touching.Clear();
            touching.UnionWith(now.Keys);
        }

        /// <summary>Sends the message to the collider's object and, if another, to its rigidbody's.</summary>
        static void Notify(Collider self, Collider other, string message, Vector3 point)
        {
            var col = new Collision
            {
                collider = other,
                rigidbody = other.attachedRigidbody,
                contacts = new[] { new ContactPoint { point = point } },
            };
            self.gameObject.SendMessage(message, col);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
                rb.gameObject.SendMessage(message, col);
        }

        static IEnumerable<Collider> Query(int layerMask, QueryTriggerInteraction q)
        {
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0
                                          && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));
        }

        /// <summary>Distance along the ray to the box, or -1; a ray starting inside does not hit it.</summary>
        static float RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out int axis)
        {
            float tmin = 0f, tmax = float.MaxValue;
            axis = -1;
            bool inside = true;
            for (int k = 0; k < 3; k++)
            {
                if (origin[k] <= min[k] || origin[k] >= max[k])
                    inside = false;
                if (Math.Abs(dir[k]) < 1e-7f)
                {
                    if (origin[k] < min[k] || origin[k] > max[k])
                        return -1f;
                    continue;
                }
                float t1 = (min[k] - origin[k]) / dir[k];
                float t2 = (max[k] - origin[k]) / dir[k];
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    axis = k;
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax)
                    return -1f;
            }
            return inside || axis < 0 ? -1f : tmin;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Query(layerMask, QueryTriggerInteraction.UseGlobal))
            {
                // The ray is tested against the collider's world-aligned bounds, so a rotated box
                // is hit as its larger enclosing box, unlike Unity, which tests the rotated shape.
                var b = c.bounds;
                float t = RayBox(ray.origin, ray.direction, b.min, b.max, out _);
                if (t >= 0f && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t, point = ray.origin + ray.direction * t });
            }
            return hits.ToArray();
        }

        /// <summary>
        /// Sweeps an axis-aligned box; what it overlaps at its start is not hit. The hit point lies
        /// on the struck face.
        /// </summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo,
                                   Quaternion orientation, float maxDistance, int layerMask)
        {
            // orientation is ignored in this stub, and each collider is swept against its
            // world-aligned bounds, unlike Unity, which sweeps a box rotated by orientation
            // against the real collider shapes.
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            Vector3 dir = direction.normalized;
            foreach (var c in Query(layerMask, QueryTriggerInteraction.UseGlobal))
            {
                var b = c.bounds;
                float t = RayBox(center, dir, b.min - halfExtents, b.max + halfExtents, out int axis);
                if (t < 0f || t > maxDistance || t >= best)
                    continue;
                best = t;
                Vector3 p = center + dir * t;
                for (int k = 0; k < 3; k++)
                    p[k] = k == axis ? (dir[k] > 0 ? b.min[k] : b.max[k]) : Mathf.Clamp(p[k], b.min[k], b.max[k]);
                hitInfo = new RaycastHit { collider = c, distance = t, point = p };
            }
            return hitInfo.collider != null;
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask,
                                    QueryTriggerInteraction queryTriggerInteraction)
        {
            // orientation is ignored, and each collider is tested by its world-aligned bounds,
            // unlike Unity, which checks the rotated box against the rotated collider shapes.
            var box = new Bounds(center, halfExtents * 2f);
            return Query(layerMask, queryTriggerInteraction).Any(c => c.bounds.Intersects(box));
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            return CheckBox(center, halfExtents, orientation, layerMask, QueryTriggerInteraction.UseGlobal);
        }
    }
}

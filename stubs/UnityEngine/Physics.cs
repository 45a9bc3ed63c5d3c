// Stand-in for the Unity engine, not Unity itself: axis-aligned box colliders, rigidbodies that
// fall, rest and are blocked by colliders without a body, contacts, rays and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct LayerMask
    {
        private static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player" };

        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);

        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (var layerName in names) {
                if (NameToLayer(layerName) >= 0) mask |= 1 << NameToLayer(layerName);
            }
            return mask;
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    /// <summary>An axis-aligned box: the object's rotation is not applied to it.</summary>
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool IsLive => !destroyed && gameObject.activeInHierarchy;

        internal void GetBox(out Vector3 min, out Vector3 max)
        {
            var middle = transform.TransformPoint(center);
            var scaled = Vector3.Scale(size, transform.lossyScale);
            var half = new Vector3(MathF.Abs(scaled.x), MathF.Abs(scaled.y), MathF.Abs(scaled.z)) * 0.5f;
            min = middle - half;
            max = middle + half;
        }

        internal bool Overlaps(Vector3 min, Vector3 max, float margin)
        {
            GetBox(out var otherMin, out var otherMax);
            for (int axis = 0; axis < 3; axis++) {
                if (min[axis] >= otherMax[axis] + margin || max[axis] <= otherMin[axis] - margin) return false;
            }
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true;
        private Vector3? movePosition;
        private HashSet<BoxCollider> contacts = new HashSet<BoxCollider>();

        public void MovePosition(Vector3 position) => movePosition = position;

        /// <summary>Pushes the body away from the explosion, less the farther it is; none past the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            var away = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            float distance = (transform.position - explosionPosition).magnitude;
            if (distance > explosionRadius) return;

            var direction = away.magnitude > 1e-5f ? away.normalized : Vector3.up;
            float force = explosionForce * (1f - distance / explosionRadius);
            // ForceMode.Force is applied in full, like an impulse, here. In Unity a Force is also
            // scaled by the fixed time step.
            velocity += direction * (mode == ForceMode.Impulse || mode == ForceMode.Force ? force / mass : force);
        }

        /// <summary>
        /// Moves the body axis by axis: colliders without a body block it, unless it already
        /// overlapped them. New contacts send OnCollisionEnter to the body's behaviours.
        /// </summary>
        internal void Step()
        {
            if (useGravity) velocity += Physics.gravity * Time.fixedDeltaTime;
            var delta = velocity * Time.fixedDeltaTime;
            if (movePosition.HasValue) delta += movePosition.Value - transform.position;
            movePosition = null;

            var box = GetComponent<BoxCollider>();
            if (box == null) {
                transform.position += delta;
                return;
            }

            var position = transform.position;
            box.GetBox(out var min, out var max);
            for (int axis = 0; axis < 3; axis++) {
                if (delta[axis] == 0f) continue;
                var moveMin = min;
                var moveMax = max;
                moveMin[axis] += delta[axis];
                moveMax[axis] += delta[axis];
                foreach (var other in Engine.colliders) {
                    // Colliders that carry a Rigidbody never block here, so bodies pass through
                    // one another. In Unity they would collide.
                    if (other == box || !other.IsLive || other.GetComponent<Rigidbody>() != null) continue;
                    if (!other.Overlaps(moveMin, moveMax, -0.0001f) || other.Overlaps(min, max, -0.0001f)) continue;
                    other.GetBox(out var otherMin, out var otherMax);
                    float allowed = delta[axis] > 0 ? otherMin[axis] - max[axis] : otherMax[axis] - min[axis];
                    moveMin[axis] = min[axis] + allowed;
                    moveMax[axis] = max[axis] + allowed;
                    var stopped = velocity;
                    stopped[axis] = 0f;
                    velocity = stopped;
                }
                position[axis] += moveMin[axis] - min[axis];
                min = moveMin;
                max = moveMax;
            }
            transform.position = position;

            var touching = new HashSet<BoxCollider>();
            foreach (var other in Engine.colliders) {
                if (other != box && other.IsLive && other.Overlaps(min, max, 0.01f)) touching.Add(other);
            }
            foreach (var other in touching) {
                if (contacts.Contains(other)) continue;
                // Only this body's behaviours are told. Unity also sends OnCollisionEnter to the
                // other object's scripts.
                foreach (var b in GetComponents<MonoBehaviour>()) b.onCollisionEnter?.Invoke(new Collision { gameObject = other.gameObject });
            }
            contacts = touching;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal static int candidatesFrame = -1;
        private static readonly Dictionary<int, List<BoxCollider>> candidates = new Dictionary<int, List<BoxCollider>>();

        internal static void Step()
        {
            foreach (var body in Engine.bodies.ToArray()) {
                if (!body.destroyed && body.gameObject.activeInHierarchy) body.Step();
            }
        }

        /// <summary>True when the ray meets a box on one of the mask's layers within maxDistance.</summary>
        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            foreach (var collider in Candidates(layerMask)) {
                collider.GetBox(out var min, out var max);
                // Because near starts at 0, a box that contains the ray's origin counts as hit
                // here. Unity's Raycast does not detect colliders the ray starts inside.
                float near = 0f, far = maxDistance;
                for (int axis = 0; axis < 3 && near <= far; axis++) {
                    float origin = ray.origin[axis], direction = ray.direction[axis];
                    if (MathF.Abs(direction) < 1e-8f) {
                        if (origin < min[axis] || origin > max[axis]) far = -1f;
                        continue;
                    }
                    float t1 = (min[axis] - origin) / direction, t2 = (max[axis] - origin) / direction;
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near <= far) return true;
            }
            return false;
        }

        /// <summary>The live colliders on the mask's layers, gathered once a frame.</summary>
        private static List<BoxCollider> Candidates(int layerMask)
        {
            if (candidatesFrame != Time.frameCount) {
                candidates.Clear();
                candidatesFrame = Time.frameCount;
            }
            if (!candidates.TryGetValue(layerMask, out var list)) {
                list = Engine.colliders.FindAll(c => c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0);
                candidates[layerMask] = list;
            }
            return list;
        }
    }
}

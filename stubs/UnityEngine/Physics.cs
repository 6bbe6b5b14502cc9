// Stand-in for UnityEngine's physics (Unity 4), a plain one: no solver, no friction, no rotation.
// A collider is its world axis-aligned bounds (a box's or a capsule's; a mesh collider, having no
// mesh here, is a point). After each FixedUpdate pass the player loop calls Simulate: a
// non-kinematic body that uses gravity gains Physics.gravity, moves by its velocity and stops on
// top of the highest solid collider under it; then two colliders whose bounds begin or stop
// overlapping, not on the same body and one of them on a body, get OnTriggerEnter/Exit (one of them
// a trigger) or OnCollisionEnter/Exit (a Collision with the other's collider and one contact: the
// middle of the overlap, its normal along the axis of least overlap), sent to each collider's
// object and its body's object. Raycast hits the nearest solid (non-trigger) collider that it does
// not start inside; CheckSphere, CheckCapsule and OverlapSphere test every collider's bounds,
// triggers too. Layer masks apply; there is no layer collision matrix (every layer meets every
// other). Forces change a body's velocity; torque changes nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Internal;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static float minPenetrationForPenalty = 0.01f;

        internal static HashSet<KeyValuePair<Collider, Collider>> _touching = new HashSet<KeyValuePair<Collider, Collider>>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            bool hit = false;
            foreach (var c in Colliders(layerMask))
            {
                float t;
                int axis;
                // Triggers are skipped here, unlike Unity, where raycasts hit triggers by default
                // (Physics.raycastsHitTriggers).
                if (c.isTrigger || !Enter(origin, direction, c.bounds, distance, out t, out axis) || axis < 0 || (hit && t >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = origin + direction * t, normal = Unit(axis, -Mathf.Sign(At(direction, axis))), distance = t, collider = c };
                hit = true;
            }
            return hit;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            RaycastHit hitInfo;
            return Raycast(origin, direction, out hitInfo, distance, layerMask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = -1)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1) { return OverlapSphere(position, radius, layerMask).Length > 0; }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = -1)
        {
            float t;
            int axis;
            foreach (var c in Colliders(layerMask))
            {
                var b = c.bounds;
                b.Expand(2f * radius);
                if (Enter(start, end - start, b, 1f, out t, out axis)) return true;
            }
            return false;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            return Colliders(layerMask).Where(c => (Vector3.Max(c.bounds.min, Vector3.Min(position, c.bounds.max)) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (var go in Engine.GameObjects)
                if (go.activeInHierarchy && ((1 << go.layer) & layerMask) != 0)
                    foreach (var c in go._components.OfType<Collider>())
                        if (!c._destroyed && c.enabled) yield return c;
        }

        /// <summary>Where the segment origin + t * direction, t in [0, length], enters the box; axis -1 when it starts inside.</summary>
        static bool Enter(Vector3 origin, Vector3 direction, Bounds box, float length, out float t, out int axis)
        {
            t = 0f;
            axis = -1;
            float far = length;
            for (int i = 0; i < 3; i++)
            {
                float o = At(origin, i), d = At(direction, i), min = At(box.min, i), max = At(box.max, i);
                if (Mathf.Abs(d) < 1e-6f)
                {
                    if (o < min || o > max) return false;
                    continue;
                }
                float t1 = Mathf.Min((min - o) / d, (max - o) / d), t2 = Mathf.Max((min - o) / d, (max - o) / d);
                if (t1 >= t) { t = t1; axis = i; }
                far = Mathf.Min(far, t2);
            }
            return t <= far;
        }

        /// <summary>One physics step, after the FixedUpdate pass: gravity, then contacts.</summary>
        internal static void Simulate()
        {
            var colliders = Colliders(-1).ToList();
            var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            // A body with useGravity off is never moved here, even when it has a velocity. In
            // Unity such a body still moves by its velocity.
            foreach (var body in bodies.Values.Where(b => b != null && !b.isKinematic && b.useGravity).Distinct().ToList())
            {
                body.velocity += gravity * Time.fixedDeltaTime;
                Vector3 from = body.position, to = from + body.velocity * Time.fixedDeltaTime;
                foreach (var c in colliders)
                {
                    var b = c.bounds;
                    if (body.velocity.y > 0f || c.isTrigger || bodies[c] == body || to.x < b.min.x || to.x > b.max.x || to.z < b.min.z || to.z > b.max.z) continue;
                    if (from.y + 0.1f >= b.max.y && to.y < b.max.y)
                    {
                        to.y = b.max.y;
                        body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
                    }
                }
                body.position = to;
            }
            var bounds = colliders.ToDictionary(c => c, c => c.bounds);
            var touching = new HashSet<KeyValuePair<Collider, Collider>>();
            // Any two bodies count here, kinematic ones too. In Unity, collision messages need at
            // least one non-kinematic body, though trigger messages do not.
            foreach (var a in colliders.Where(c => bodies[c] != null))
                foreach (var b in colliders)
                    if (bodies[a] != bodies[b] && (bodies[b] == null || a.GetInstanceID() < b.GetInstanceID()) && Overlap(bounds[a], bounds[b]))
                        touching.Add(new KeyValuePair<Collider, Collider>(a, b));
            var before = _touching;
            _touching = touching;
            // Only Enter and Exit are sent. Unity also sends OnTriggerStay and OnCollisionStay on
            // each step that a pair keeps touching.
            foreach (var pair in touching.Where(p => !before.Contains(p))) Contact(pair.Key, pair.Value, "Enter");
            foreach (var pair in before.Where(p => !touching.Contains(p) && Live(p.Key) && Live(p.Value))) Contact(pair.Key, pair.Value, "Exit");
        }

        static bool Live(Collider c) { return !c._destroyed && c.enabled && c.gameObject.activeInHierarchy; }

        static bool Overlap(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
                if (At(a.min, i) >= At(b.max, i) || At(b.min, i) >= At(a.max, i)) return false;
            return true;
        }

        static void Contact(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Send(a, "OnTrigger" + phase, b);
                Send(b, "OnTrigger" + phase, a);
                return;
            }
            Send(a, "OnCollision" + phase, Hit(a, b));
            Send(b, "OnCollision" + phase, Hit(b, a));
        }

        static void Send(Collider to, string message, object value)
        {
            Messages.Send(to.gameObject, message, value);
            var body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject) Messages.Send(body.gameObject, message, value);
        }

        /// <summary>The collision as the collider self sees it: the normal points from the other collider towards it.</summary>
        static Collision Hit(Collider self, Collider other)
        {
            Bounds a = self.bounds, b = other.bounds;
            var overlap = new Bounds();
            overlap.SetMinMax(Vector3.Max(a.min, b.min), Vector3.Min(a.max, b.max));
            int axis = 0;
            for (int i = 1; i < 3; i++)
                if (At(overlap.size, i) < At(overlap.size, axis)) axis = i;
            var normal = Unit(axis, At(a.center, axis) >= At(b.center, axis) ? 1f : -1f);
            return new Collision { collider = other, rigidbody = other.attachedRigidbody, contacts = new[] { new ContactPoint { point = overlap.center, normal = normal } } };
        }

        static float At(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
        static Vector3 Unit(int axis, float sign) { return new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f); }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    /// <summary>
    /// Unity's ContactPoint also carries thisCollider and otherCollider, which this stub lacks.
    /// </summary>
    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    /// <summary>
    /// Unity's Collision also has relativeVelocity and transform, which this stub lacks.
    /// </summary>
    public class Collision
    {
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get; set; }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public float mass = 1f;
        public float maxAngularVelocity = 7f;
        public bool isKinematic { get; set; }
        public bool useGravity = true;
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// This sets the transform at once, with no interpolation. Unity moves the body during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { this.position = position; }
        public void MoveRotation(Quaternion rotation) { this.rotation = rotation; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force * Time.fixedDeltaTime / mass; break;
            }
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
        /// <summary>
        /// The position is ignored here, so only the velocity changes. In Unity, a force applied
        /// away from the centre of mass also spins the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
        /// <summary>
        /// upwardsModifier is ignored here, and the full explosionForce applies anywhere within the
        /// radius. In Unity the force falls off with distance and is lifted by upwardsModifier.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var away = position - explosionPosition;
            if (away.magnitude <= explosionRadius) AddForce(away.normalized * explosionForce, mode);
        }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
    }

    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Rotation is ignored here: a rotated box keeps the bounds of its unrotated form. In Unity
        /// the bounds enclose the rotated box.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>
        /// Here the capsule always stands along the world y axis, and the transform's rotation and
        /// scale leave its bounds unchanged. Unity's CapsuleCollider scales with its transform and
        /// has a direction that picks its axis.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), new Vector3(2f * radius, height, 2f * radius)); } }
    }

    public class MeshCollider : Collider { }
}

// Stand-in for UnityEngine's physics (Unity 4): there is no physics engine. Rigidbodies and
// colliders hold the state that the scripts set; forces change a body's velocity, which nothing
// integrates; a raycast or overlap test hits nothing; no collision or trigger message is sent.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static float minPenetrationForPenalty = 0.01f;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = new RaycastHit();
            return false;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = -1)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = -1) { return false; }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = -1) { return false; }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) { return new Collider[0]; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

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
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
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
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius = 0.5f;
        public float height = 2f;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), new Vector3(2f * radius, height, 2f * radius)); } }
    }

    public class MeshCollider : Collider { }
}

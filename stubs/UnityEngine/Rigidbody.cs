// Stand-in for UnityEngine.Rigidbody and ForceMode; nothing simulates it (Unity engine, UnityEngine.PhysicsModule).
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        private Vector3 accumulatedForce;
        private Vector3 accumulatedTorque;

        public Vector3 linearVelocity { get; set; }
        public bool isKinematic { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => accumulatedForce += force;
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => accumulatedTorque += torque;
        public Vector3 GetAccumulatedForce() => accumulatedForce;
        public Vector3 GetAccumulatedTorque() => accumulatedTorque;
        public bool IsSleeping() => true;
    }
}

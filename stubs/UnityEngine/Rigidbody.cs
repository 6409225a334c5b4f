// Stand-in for UnityEngine.Rigidbody and ForceMode; nothing simulates it, but a torque turns the body (Unity engine, UnityEngine.PhysicsModule).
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
        /// <summary>
        /// A body that is not kinematic turns about the torque's axis by its size in radians, where
        /// the spin would have left it.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            accumulatedTorque += torque;
            if (!isKinematic && torque != Vector3.zero) transform.rotation = Quaternion.AngleAxis(torque.magnitude * Mathf.Rad2Deg, torque) * transform.rotation;
        }
        public Vector3 GetAccumulatedForce() => accumulatedForce;
        public Vector3 GetAccumulatedTorque() => accumulatedTorque;
        public bool IsSleeping() => true;
    }
}

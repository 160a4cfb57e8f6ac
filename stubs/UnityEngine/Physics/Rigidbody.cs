// Stand-in for UnityEngine.Rigidbody (engine): velocity moves non-kinematic bodies each physics step, gravity to a floor at y = 0.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        const float SleepSpeed = 0.1f, GroundFriction = 6f;

        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;
        private Vector3 m_Velocity, m_AngularVelocity, pendingAcceleration;
        private bool sleeping;

        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set { if (m_IsKinematic && !value) sleeping = false; m_IsKinematic = value; } }
        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; if (value != Vector3.zero) sleeping = false; } }

        public bool IsSleeping() => sleeping;
        public void Sleep() { sleeping = true; m_Velocity = m_AngularVelocity = pendingAcceleration = Vector3.zero; }

        // Force and Acceleration act over the next physics step; Impulse and VelocityChange at once.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / m_Mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: m_Velocity += force / m_Mass; break;
                case ForceMode.VelocityChange: m_Velocity += force; break;
            }
        }

        // One physics step: integrate, stop at the floor (y = 0, or the body's own height when it starts
        // below), slide to rest with friction there, then fall asleep once slow and resting.
        internal void Simulate(float dt)
        {
            if (m_IsKinematic || sleeping) { pendingAcceleration = Vector3.zero; return; }
            m_Velocity += pendingAcceleration * dt;
            pendingAcceleration = Vector3.zero;
            if (m_UseGravity) m_Velocity += Physics.gravity * dt;

            Transform t = transform;
            Vector3 p = t.position;
            float floor = Mathf.Min(0f, p.y);
            p += m_Velocity * dt;
            bool grounded = false;
            if (p.y <= floor && m_Velocity.y <= 0f)
            {
                p.y = floor; m_Velocity.y = 0f; grounded = true;
                Vector3 h = new Vector3(m_Velocity.x, 0f, m_Velocity.z);
                float speed = h.magnitude, slow = Mathf.Max(0f, speed - GroundFriction * dt);
                if (speed > 0f) { m_Velocity.x = h.x / speed * slow; m_Velocity.z = h.z / speed * slow; }
                m_AngularVelocity *= Mathf.Max(0f, 1f - GroundFriction * dt);
            }
            t.position = p;
            float w = m_AngularVelocity.magnitude;
            if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity) * t.rotation;

            if ((grounded || !m_UseGravity) && m_Velocity.magnitude < SleepSpeed && w < SleepSpeed) Sleep();
        }
    }
}

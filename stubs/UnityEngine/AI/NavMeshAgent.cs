// Stand-in for UnityEngine.AI.NavMeshAgent (engine): walks straight (on its own height) to its destination at its speed.
namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2,
        GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4
    }

    public class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_Speed = 3.5f;
        [SerializeField] private float m_AngularSpeed = 120f;
        [SerializeField] private float m_Acceleration = 8f;
        [SerializeField] private float m_StoppingDistance;
        [SerializeField] private ObstacleAvoidanceType m_ObstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        private bool m_HasPath, m_IsStopped;
        private Vector3 m_Destination, m_Velocity, m_NextPosition;
        private bool m_Placed; // nextPosition has been set from the transform

        public float speed { get => m_Speed; set => m_Speed = value; }
        public float angularSpeed { get => m_AngularSpeed; set => m_AngularSpeed = value; }
        public float acceleration { get => m_Acceleration; set => m_Acceleration = value; }
        public float stoppingDistance { get => m_StoppingDistance; set => m_StoppingDistance = value; }
        public ObstacleAvoidanceType obstacleAvoidanceType { get => m_ObstacleAvoidanceType; set => m_ObstacleAvoidanceType = value; }
        public bool updateRotation { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public Vector3 velocity => m_Velocity;

        public Vector3 nextPosition
        {
            get { Sync(); return m_NextPosition; }
            set { m_NextPosition = value; m_Placed = true; if (updatePosition) transform.position = value; }
        }

        // The destination is kept at the agent's height (the plane it walks on).
        public Vector3 destination
        {
            get => m_HasPath ? m_Destination : Pos;
            set => SetDestination(value);
        }

        public bool isStopped
        {
            get => m_IsStopped;
            set { if (Check("isStopped")) m_IsStopped = value; }
        }

        // Flat distance left to the destination (0 without a path).
        public float remainingDistance => m_HasPath ? Flat(m_Destination - Pos).magnitude : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!Check("SetDestination")) return false;
            m_Destination = new Vector3(target.x, Pos.y, target.z);
            m_HasPath = true;
            return true;
        }

        /// <summary>
        /// Unity's Warp returns false when the point cannot be placed on a NavMesh; here any point
        /// succeeds while the agent is active and enabled.
        /// </summary>
        public bool Warp(Vector3 newPosition)
        {
            if (!isActiveAndEnabled) return false;
            m_NextPosition = newPosition; m_Placed = true;
            transform.position = newPosition;
            m_Velocity = Vector3.zero;
            return true;
        }

        Vector3 Pos { get { Sync(); return m_NextPosition; } }

        // With updatePosition the agent follows wherever scripts put the transform.
        void Sync() { if (updatePosition || !m_Placed) { m_NextPosition = transform.position; m_Placed = true; } }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        bool Check(string what)
        {
            if (isActiveAndEnabled) return true;
            Debug.LogError("\"" + what + "\" can only be called on an active agent that has been placed on a NavMesh.");
            return false;
        }

        /// <summary>
        /// Unlike Unity's agent, velocity jumps straight to speed and drops to zero on arrival:
        /// acceleration and obstacleAvoidanceType are kept but never read, and no path bends around
        /// obstacles.
        /// </summary>
        private void Update()
        {
            float dt = Time.deltaTime;
            Vector3 p = Pos;
            m_Velocity = Vector3.zero;
            if (!m_HasPath || m_IsStopped || dt <= 0f) return;
            Vector3 to = Flat(m_Destination - p);
            float left = to.magnitude;
            if (left <= Mathf.Max(m_StoppingDistance, 1e-4f)) return;
            Vector3 dir = to / left;
            Vector3 step = dir * Mathf.Min(m_Speed * dt, left);
            m_Velocity = step / dt;
            nextPosition = p + step;
            if (updateRotation)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), m_AngularSpeed * dt);
        }
    }
}

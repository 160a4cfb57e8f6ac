// Stand-in for UnityEngine.RaycastHit (engine): one hit of a ray or sphere cast.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;

        public Collider collider => m_Collider;
        public Vector3 point { get => m_Point; set => m_Point = value; }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Transform transform { get { if (m_Collider == null) return null; Rigidbody rb = m_Collider.attachedRigidbody; return rb != null ? rb.transform : m_Collider.transform; } }
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }
}

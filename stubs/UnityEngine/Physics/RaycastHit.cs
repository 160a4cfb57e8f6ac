// Stand-in for UnityEngine.RaycastHit (engine): one hit of a ray or sphere cast.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;

        public Transform transform { get { if (m_Collider == null) return null; Rigidbody rb = m_Collider.attachedRigidbody; return rb != null ? rb.transform : m_Collider.transform; } }
    }
}

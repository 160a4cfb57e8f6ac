// Stand-in for UnityEngine.CapsuleCollider (engine): capsule by center, radius, height and axis; bounds as a box.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }

        public override Bounds bounds => CapsuleBox(m_Center, m_Radius, m_Height, Mathf.Clamp(m_Direction, 0, 2));
    }
}

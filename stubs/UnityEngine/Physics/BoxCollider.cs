// Stand-in for UnityEngine.BoxCollider (engine): box given by center and size in local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        public override Bounds bounds => WorldBox(m_Center, Vector3.Scale(AbsScale, m_Size) * 0.5f);
    }
}

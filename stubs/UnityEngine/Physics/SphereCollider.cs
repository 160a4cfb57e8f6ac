// Stand-in for UnityEngine.SphereCollider (engine): sphere given by center and radius.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        /// <summary>
        /// Unity exposes this as a public center property; here there is none.
        /// </summary>
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override bool IsSphere(out Vector3 c, out float r)
        {
            Vector3 s = AbsScale;
            c = WorldCenter(m_Center); r = m_Radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
            return true;
        }

        public override Bounds bounds { get { IsSphere(out Vector3 c, out float r); return new Bounds(c, Vector3.one * (2f * r)); } }
    }
}

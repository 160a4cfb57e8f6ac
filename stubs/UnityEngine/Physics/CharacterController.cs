// Stand-in for UnityEngine.CharacterController (engine): upright capsule collider; Move moves the transform, floor at y = 0.
namespace UnityEngine
{
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        private CollisionFlags lastFlags;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }

        public override Bounds bounds => CapsuleBox(m_Center, m_Radius, m_Height, 1);

        // Moves by motion; walls are not solid here, only the floor at y = 0 stops a downward move
        // (a controller already below 0 keeps its height as its floor).
        public CollisionFlags Move(Vector3 motion)
        {
            if (!isActiveAndEnabled) { Debug.LogError("CharacterController.Move called on inactive controller"); return CollisionFlags.None; }
            Vector3 p = transform.position;
            float floor = Mathf.Min(0f, p.y);
            Vector3 n = p + motion;
            lastFlags = CollisionFlags.None;
            if (n.y <= floor && motion.y <= 0f) { n.y = floor; lastFlags = CollisionFlags.Below; }
            transform.position = n;
            return lastFlags;
        }
    }
}

// Stand-in for UnityEngine.Collider (engine): base collider; world bounds come from the transform, no real shapes.
namespace UnityEngine
{
    // Unity's Collider is a Component with its own `enabled`; here it is a Behaviour (same members).
    public abstract class Collider : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // World axis-aligned box around the (rotated, scaled) shape.
        public abstract Bounds bounds { get; }

        public Vector3 ClosestPoint(Vector3 position)
        {
            if (IsSphere(out Vector3 c, out float r))
            {
                Vector3 d = position - c;
                return d.magnitude <= r ? position : c + d.normalized * r;
            }
            return bounds.ClosestPoint(position);
        }

        // Sphere colliders answer their exact world sphere (used by the queries).
        internal virtual bool IsSphere(out Vector3 center, out float radius) { center = default; radius = 0f; return false; }

        internal Vector3 WorldCenter(Vector3 localCenter)
        {
            Transform t = transform;
            return t.position + t.rotation * Vector3.Scale(t.lossyScale, localCenter);
        }

        // AABB of a box with local center and local half extents (already scaled) turned by the rotation.
        internal Bounds WorldBox(Vector3 localCenter, Vector3 half)
        {
            Quaternion q = transform.rotation;
            Vector3 ax = q * new Vector3(half.x, 0f, 0f), ay = q * new Vector3(0f, half.y, 0f), az = q * new Vector3(0f, 0f, half.z);
            Vector3 e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(WorldCenter(localCenter), e * 2f);
        }

        internal Vector3 AbsScale { get { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }

        // Capsule along axis dir (0 = x, 1 = y, 2 = z) as a box.
        internal Bounds CapsuleBox(Vector3 center, float radius, float height, int dir)
        {
            Vector3 s = AbsScale;
            float axisScale = s[dir], radial = Mathf.Max(s[(dir + 1) % 3], s[(dir + 2) % 3]);
            float r = radius * radial;
            Vector3 half = new Vector3(r, r, r);
            half[dir] = Mathf.Max(height * axisScale * 0.5f, r);
            return WorldBox(center, half);
        }
    }
}

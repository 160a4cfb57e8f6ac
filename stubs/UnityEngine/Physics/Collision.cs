// Stand-in for UnityEngine.Collision (engine): what OnCollisionEnter receives about the other body.
namespace UnityEngine
{
    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity) { collider = other; this.relativeVelocity = relativeVelocity; }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        // As in Unity: the hit Rigidbody's transform when there is one, else the collider's.
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; } }
    }
}

// Stand-in for UnityEngine.MeshCollider (engine): no mesh here; a unit box scaled and turned by the transform.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public override Bounds bounds => WorldBox(Vector3.zero, AbsScale * 0.5f);
    }
}

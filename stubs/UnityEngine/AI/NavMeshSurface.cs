// Stand-in for Unity's NavMeshSurface component (NavMeshComponents, namespace UnityEngine.AI): keeps its settings; BuildNavMesh records the build.
namespace UnityEngine.AI
{
    public enum NavMeshCollectGeometry { RenderMeshes = 0, PhysicsColliders = 1 }
    public enum CollectObjects { All = 0, Volume = 1, Children = 2 }

    // The built data; here only a named marker that a build happened.
    public class NavMeshData : Object { }

    public class NavMeshSurface : Behaviour
    {
        [SerializeField] private NavMeshCollectGeometry m_UseGeometry = NavMeshCollectGeometry.RenderMeshes;
        [SerializeField] private CollectObjects m_CollectObjects = CollectObjects.All;
        [SerializeField] private LayerMask m_LayerMask = ~0;

        public NavMeshCollectGeometry useGeometry { get => m_UseGeometry; set => m_UseGeometry = value; }
        public CollectObjects collectObjects { get => m_CollectObjects; set => m_CollectObjects = value; }
        public LayerMask layerMask { get => m_LayerMask; set => m_LayerMask = value; }
        public NavMeshData navMeshData { get; set; }

        public void BuildNavMesh() { navMeshData = new NavMeshData { name = gameObject.name + " NavMesh" }; }
    }
}

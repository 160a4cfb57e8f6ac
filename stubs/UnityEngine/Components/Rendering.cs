// Stand-in for UnityEngine renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer, MeshFilter, TextMesh) and art (Material, Shader, Mesh, Sprite): nothing is drawn; settings are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Art placeholders.
    public class Sprite : Object { }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // The same number for the same name, for the run.
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name ?? "", out int id)) ids[name ?? ""] = id = ids.Count + 1;
                return id;
            }
        }
    }

    // Keeps its shader and the float and colour properties set on it.
    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        static readonly int ColorId = Shader.PropertyToID("_Color");

        public Material() { }
        // A copy: name, shader and properties.
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            m_Shader = source.m_Shader;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        // "_Color"; white until set.
        public Color color { get => colors.TryGetValue(ColorId, out var c) ? c : Color.white; set => colors[ColorId] = value; }

        public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;
        public void SetColor(string name, Color value) => colors[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => nameID == ColorId ? color : colors.TryGetValue(nameID, out var c) ? c : default;
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    // Art placeholder; CombineMeshes does nothing.
    public class Mesh : Object
    {
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true) { }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        [NonSerialized] private Mesh own;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        // This filter's own mesh: a new one when there is none, else a copy of a shared one made on first use.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = own = new Mesh { name = "Mesh" };
                else if (!ReferenceEquals(m_Mesh, own)) m_Mesh = own = new Mesh { name = m_Mesh.name + " Instance" };
                return m_Mesh;
            }
            set { m_Mesh = own = value; }
        }
    }

    // Unity's Renderer is a Component with its own `enabled`; here it is a Behaviour (same members).
    // material/materials behave as the engine documents: reading them gives this renderer its own copy
    // ("name (Instance)") of a material it does not own yet; a material assigned through them counts as
    // its own, so reading back returns what was set. sharedMaterial(s) never copy.
    public class Renderer : Behaviour
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        [NonSerialized] private List<Material> own;

        Material Own(Material m) { if (m != null) (own ??= new List<Material>()).Add(m); return m; }
        bool Owns(Material m) => own != null && own.Exists(o => ReferenceEquals(o, m));
        Material Instance(int i)
        {
            var m = m_Materials[i];
            if (m == null || Owns(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            m_Materials[i] = copy;
            return Own(copy);
        }

        public Material sharedMaterial
        {
            get => m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])(m_Materials ?? new Material[0]).Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }
        public Material material
        {
            get => m_Materials != null && m_Materials.Length > 0 ? Instance(0) : null;
            set { sharedMaterial = value; Own(value); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    // Keeps its points.
    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];
        public int positionCount
        {
            get => m_Positions?.Length ?? 0;
            set { var p = m_Positions ?? new Vector3[0]; Array.Resize(ref p, Math.Max(0, value)); m_Positions = p; }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positionCount) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
    }

    public class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }
}

namespace UnityEngine.Rendering
{
    // Only the namespace is used by src (an unused import); this enum keeps it present.
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

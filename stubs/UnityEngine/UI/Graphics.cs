// Stand-in for UnityEngine.UI Graphic, Image, RawImage, Text and GridLayoutGroup (UI package): nothing is drawn or laid out; settings are kept.
namespace UnityEngine.UI
{
    // Base of the drawn UI pieces (TextMeshProUGUI may derive from it too); like the engine's, it brings a RectTransform.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    // Unity's layout groups are MonoBehaviours; children are not moved here.
    public class GridLayoutGroup : Behaviour
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private int m_ConstraintCount = 2;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }
    }
}

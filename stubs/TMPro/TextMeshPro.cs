// Stand-in for TextMesh Pro (TMPro): UI text components that record their text; colour and enabled come from UnityEngine.UI.Graphic.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base of TextMesh Pro's text components.</summary>
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(StringBuilder sourceText) => text = sourceText == null ? "" : sourceText.ToString();
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>A TextMesh Pro input box.</summary>
    public class TMP_InputField : MonoBehaviour { }
}

// Stand-in for TextMeshPro (TMPro): text components hold their text and style, nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>TextMeshPro text; the text keeps its rich-text tags as set.</summary>
    public class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36f;
    }

    public class TextMeshProUGUI : TMP_Text { }
}

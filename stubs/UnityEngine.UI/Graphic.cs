// Stand-in for UnityEngine.UI graphics (engine not present): Graphic, Image, RawImage, Text hold state, nothing is drawn.
namespace UnityEngine.UI
{
    /// <summary>Base of the UI graphics: colour and raycast flag.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    /// <summary>Legacy uGUI text.</summary>
    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    /// <summary>Canvas companions the scenes carry; no behaviour.</summary>
    public class CanvasScaler : MonoBehaviour { }
    public class GraphicRaycaster : MonoBehaviour { }
}

// Stand-in for UnityEngine.UI.Text: a UI label; it keeps text, colour, font, size and alignment.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(0.196f, 0.196f, 0.196f, 1);
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }
}

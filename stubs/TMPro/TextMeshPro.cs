// Stand-in for TMPro.TextMeshPro (TextMesh Pro): a text in the scene. It keeps its text, colour and
// size; no glyphs are drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float fontSize { get; set; } = 36;
    }
}

// Stand-in for UnityEngine.UI.Image: a UI element showing a sprite; it keeps the sprite.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }
}

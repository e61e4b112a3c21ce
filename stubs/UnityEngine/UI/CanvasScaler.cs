// Stand-in for UnityEngine.UI.CanvasScaler: keeps the reference resolution of a UI canvas.
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}

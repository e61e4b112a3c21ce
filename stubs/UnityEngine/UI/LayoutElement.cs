// Stand-in for UnityEngine.UI.LayoutElement: layout hints of a UI element; none are used.
namespace UnityEngine.UI
{
    public class LayoutElement : MonoBehaviour
    {
    }
}

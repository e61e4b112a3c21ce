// Stand-in for UnityEngine.CanvasRenderer: the component that draws UI elements; nothing to hold.
namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
    }
}

// Stand-in for UnityEngine.MeshRenderer: the renderer of a MeshFilter's mesh (see Renderer).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}

// Stand-in for UnityEngine.RenderTextureFormat (Unity's values).
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }
}

// Stand-in for UnityEngine.TextureWrapMode (Unity's values).
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }
}

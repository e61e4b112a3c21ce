// Stand-in for UnityEngine.TextureFormat (Unity's values). Texture2D keeps RGBA bytes whatever the format.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
    }
}

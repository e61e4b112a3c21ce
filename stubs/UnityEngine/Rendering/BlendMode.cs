// Stand-in for UnityEngine.Rendering.BlendMode (Unity's values; shaders read them as floats).
namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        DstColor = 2,
        SrcColor = 3,
        OneMinusDstColor = 4,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10,
    }
}

// Stand-in for UnityEngine.Video.VideoRenderMode (Unity's values).
namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        CameraNearPlane = 1,
        RenderTexture = 2,
    }
}

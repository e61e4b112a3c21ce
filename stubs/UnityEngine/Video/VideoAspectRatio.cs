// Stand-in for UnityEngine.Video.VideoAspectRatio (Unity's values).
namespace UnityEngine.Video
{
    public enum VideoAspectRatio
    {
        FitInside = 3,
    }
}

// Stand-in for UnityEngine.Video.VideoAudioOutputMode (Unity's values).
namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode
    {
        Direct = 2,
    }
}

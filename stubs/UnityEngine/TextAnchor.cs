// Stand-in for UnityEngine.TextAnchor (Unity's values).
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleCenter = 4,
    }
}

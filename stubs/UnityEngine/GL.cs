// Stand-in for UnityEngine.GL: low-level drawing. There is no renderer, so Clear does nothing.
namespace UnityEngine
{
    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }
}

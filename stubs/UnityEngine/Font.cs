// Stand-in for UnityEngine.Font: a named font asset for UI text; no glyphs are rendered.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}

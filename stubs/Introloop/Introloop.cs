// Stand-in for the namespace Introloop, imported by src/AtxImageGameObject.cs with no type used from
// it. An empty namespace does not reach a referencing assembly's metadata, so it holds one internal
// marker type.
namespace Introloop
{
    internal static class NamespaceMarker
    {
    }
}

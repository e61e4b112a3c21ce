// Stand-in for the namespace FontAssets, imported by src/CsEfkPlane.cs, CsEfkPlane3D.cs,
// CsEplPlane.cs and PlaneEfkGameObject.cs with no type used from it. An empty namespace does not
// reach a referencing assembly's metadata, so it holds one internal marker type.
namespace FontAssets
{
    internal static class NamespaceMarker
    {
    }
}

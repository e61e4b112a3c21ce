// Stand-in for UnityEngine.Rendering.SortingGroup: groups renderers for sorting; only its enabled
// state (from Behaviour) is used.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
    }
}

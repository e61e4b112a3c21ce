// Stand-in for UnityEngine.Events.UnityAction: a callback, parameterless or with one argument.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}

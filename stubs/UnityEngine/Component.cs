// Stand-in for UnityEngine.Component: something attached to a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // A copy of this component for Instantiate, attached to the copied object.
        internal virtual Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.destroyed = false;
            copy.gameObject = owner;
            CopyCollections(copy, typeof(Component));
            return copy;
        }
    }
}

// Stand-in for UnityEngine.GameObject: a named node of the scene holding components and a
// Transform, with its own active state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        private bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.gameObject = this;
            components.Add(m_Transform);
            Player.Register(this);
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }


        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = m_Transform.parent;
                return m_ActiveSelf && (parent is null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Player.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            if (component is Transform newTransform)
            {
                // A RectTransform takes the place of the plain Transform, as in Unity.
                if (componentType.IsInstanceOfType(m_Transform))
                {
                    return m_Transform;
                }
                m_Transform.MoveTo(newTransform);
                components[components.IndexOf(m_Transform)] = newTransform;
                m_Transform = newTransform;
                return newTransform;
            }
            components.Add(component);
            if (component is Behaviour behaviour)
            {
                Player.RefreshBehaviour(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.Count > 0 ? list[0] : default;
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            foreach (Transform child in m_Transform.children)
            {
                child.gameObject.CollectInChildren(list, includeInactive);
            }
        }

        // Instantiate: copies this object, its components and its children; references
        // between them, event listeners included, point at the copies. The copy stands at the root.
        internal GameObject CloneTree()
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneNode(map);
            copy.name = name + "(Clone)";
            foreach (Object cloned in map.Values)
            {
                if (cloned is Component c && c is not Transform)
                {
                    for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                    {
                        // Every instance field declared below Component is redirected here,
                        // private and non-serialized ones included, while Unity's Instantiate
                        // copies and remaps only serialized fields.
                        foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            object value = field.GetValue(c);
                            // Only a field that holds an Object directly is redirected, so Object
                            // references inside arrays or lists still point at the originals,
                            // whereas Unity remaps those as well.
                            if (value is Object target && map.TryGetValue(target, out Object replacement))
                            {
                                field.SetValue(c, replacement);
                            }
                            else if (value is Events.UnityEventBase unityEvent)
                            {
                                field.SetValue(c, unityEvent.CopyFor(map));
                            }
                        }
                    }
                }
            }
            Player.RefreshTree(copy);
            return copy;
        }

        private GameObject CloneNode(Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(name);
            copy.m_ActiveSelf = m_ActiveSelf;
            copy.layer = layer;
            map[this] = copy;
            copy.components.Clear();
            foreach (Component c in components)
            {
                Component cc = c.CloneFor(copy);
                copy.components.Add(cc);
                if (cc is Transform t)
                {
                    copy.m_Transform = t;
                }
                map[c] = cc;
            }
            foreach (Transform child in m_Transform.children)
            {
                GameObject childCopy = child.gameObject.CloneNode(map);
                childCopy.m_Transform.Attach(copy.m_Transform);
            }
            return copy;
        }
    }
}

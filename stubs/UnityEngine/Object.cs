// Stand-in for UnityEngine.Object: the base of every engine object. As in Unity, a destroyed
// object compares equal to null; Destroy takes effect at the end of the frame; Instantiate
// makes a copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = "";

        // Set once the end-of-frame destroy has run.
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && c.gameObject is not null ? c.gameObject.name : m_Name; }
            set
            {
                if (this is Component c && c.gameObject is not null)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        public static void Destroy(Object obj)
        {
            Player.QueueDestroy(obj);
        }

        public static Object Instantiate(Object original)
        {
            if (original is null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return go.CloneTree();
            }
            if (original is Component component)
            {
                GameObject copy = component.gameObject.CloneTree();
                return copy.components[component.gameObject.components.IndexOf(component)];
            }
            // Every field is copied here, private and unserialized ones too, and CopyCollections
            // then gives arrays and generic collections their own copies. Unity's Instantiate
            // carries over only serialized fields, so fields Unity does not serialize come back at
            // their defaults there.
            Object clone = (Object)original.MemberwiseClone();
            clone.destroyed = false;
            CopyCollections(clone, typeof(Object));
            clone.m_Name = original.m_Name + "(Clone)";
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Player.FindLive<T>())
            {
                return found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return new List<T>(Player.FindLive<T>()).ToArray();
        }

        // A copy shares nothing mutable with its original: arrays and generic collections held
        // in fields are copied too.
        internal static void CopyCollections(object target, Type stopAt)
        {
            for (Type t = target.GetType(); t != null && t != stopAt; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(target);
                    if (value is Array array)
                    {
                        field.SetValue(target, array.Clone());
                    }
                    else if (value is ICollection && value.GetType().IsGenericType && value.GetType().Namespace == "System.Collections.Generic")
                    {
                        field.SetValue(target, Activator.CreateInstance(value.GetType(), value));
                    }
                }
            }
        }

        private static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other is null && destroyed;
        }

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => $"{name} ({GetType().FullName})";
    }
}

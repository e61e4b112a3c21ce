// Stand-in for UnityEngine.Events.UnityEventBase: what every UnityEvent shares. Here, the copy
// Instantiate makes: as Unity rebinds a prefab's listeners, a listener that calls an object of
// the copied tree, directly or through what a lambda captured, calls its copy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CopyFor(Dictionary<Object, Object> map);

        internal static T Rebind<T>(T call, Dictionary<Object, Object> map) where T : Delegate
        {
            object target = call.Target;
            if (target is Object obj)
            {
                return map.TryGetValue(obj, out Object copy) ? (T)Delegate.CreateDelegate(typeof(T), copy, call.Method) : call;
            }
            if (target == null)
            {
                return call;
            }
            object closure = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
            foreach (FieldInfo field in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.GetValue(closure) is Object captured && map.TryGetValue(captured, out Object copy))
                {
                    field.SetValue(closure, copy);
                }
            }
            return (T)Delegate.CreateDelegate(typeof(T), closure, call.Method);
        }
    }
}

// Stand-in for UnityEngine.Events.UnityEvent: a list of listeners that Invoke calls in order
// (UnityEvent<T0>: with one argument).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            this.listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in this.listeners.ToArray())
            {
                call();
            }
        }

        /// <summary>
        /// Instantiate copies listeners added through AddListener here, unlike Unity, whose
        /// Instantiate keeps only persistent listeners.
        /// </summary>
        internal override UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            UnityEvent copy = new UnityEvent();
            foreach (UnityAction call in this.listeners)
            {
                copy.listeners.Add(Rebind(call, map));
            }
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            this.listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in this.listeners.ToArray())
            {
                call(arg0);
            }
        }

        internal override UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            UnityEvent<T0> copy = new UnityEvent<T0>();
            foreach (UnityAction<T0> call in this.listeners)
            {
                copy.listeners.Add(Rebind(call, map));
            }
            return copy;
        }
    }
}

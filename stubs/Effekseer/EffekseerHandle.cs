// Stand-in for Effekseer.EffekseerHandle (the Effekseer plug-in): a handle to a playing effect. It
// exists from EffekseerSystem.PlayEffect until Stop; a default handle exists never. Nothing renders
// the effect, so its settings have nothing to reach.
using UnityEngine;

namespace Effekseer
{
    public struct EffekseerHandle
    {
        internal class Instance
        {
            public bool alive = true;
        }

        private readonly Instance instance;

        internal EffekseerHandle(Instance instance)
        {
            this.instance = instance;
        }

        public bool exists
        {
            get { return this.instance != null && this.instance.alive; }
        }

        public int layer
        {
            set { }
        }

        public bool paused
        {
            set { }
        }

        public float speed
        {
            set { }
        }

        public void SetAllColor(Color color)
        {
        }

        public void SetLocation(Vector3 location)
        {
        }

        public void SetRotation(Quaternion rotation)
        {
        }

        public void SetScale(Vector3 scale)
        {
        }

        public void Stop()
        {
            if (this.instance != null)
            {
                this.instance.alive = false;
            }
        }
    }
}

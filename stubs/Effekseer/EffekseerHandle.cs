// Stand-in for Effekseer.EffekseerHandle (the Effekseer plug-in): a handle to a playing effect. It
// exists from EffekseerSystem.PlayEffect until Stop; a default handle exists never and ignores calls.
// The settings are kept for the effect; nothing renders it.
using UnityEngine;

namespace Effekseer
{
    public struct EffekseerHandle
    {
        internal class Instance
        {
            public bool alive = true;
            public int layer;
            public bool paused;
            public float speed = 1f;
            public Color color = Color.white;
            public Vector3 location;
            public Quaternion rotation;
            public Vector3 scale = Vector3.one;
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
            set { if (this.exists) this.instance.layer = value; }
        }

        public bool paused
        {
            set { if (this.exists) this.instance.paused = value; }
        }

        public float speed
        {
            set { if (this.exists) this.instance.speed = value; }
        }

        public void SetAllColor(Color color)
        {
            if (this.exists) this.instance.color = color;
        }

        public void SetLocation(Vector3 location)
        {
            if (this.exists) this.instance.location = location;
        }

        public void SetRotation(Quaternion rotation)
        {
            if (this.exists) this.instance.rotation = rotation;
        }

        public void SetScale(Vector3 scale)
        {
            if (this.exists) this.instance.scale = scale;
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

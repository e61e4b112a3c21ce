// Stand-in for UnityEngine.MaterialPropertyBlock: per-draw property values, kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            this.colors[name] = value;
        }

        public void Clear()
        {
            this.colors.Clear();
        }
    }
}

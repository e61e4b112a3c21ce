// Stand-in for UnityEngine.Material: keeps its shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Shader shader { get; set; }

        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            this.name = shader != null ? shader.name : "";
        }

        public Texture mainTexture
        {
            get { return this.textures.TryGetValue("_MainTex", out Texture t) ? t : null; }
            set { this.textures["_MainTex"] = value; }
        }

        public Color color
        {
            // With no _Color set this gives opaque white whatever the shader is, while Unity gives
            // the shader's default for that property.
            get { return this.colors.TryGetValue("_Color", out Color c) ? c : new Color(1, 1, 1, 1); }
            set { this.colors["_Color"] = value; }
        }

        public void SetColor(string name, Color value)
        {
            this.colors[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            this.floats[name] = value;
        }

        /// <summary>Unity keeps integer properties as floats.</summary>
        public void SetInt(string name, int value)
        {
            this.floats[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            this.textures[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            this.vectors[name] = value;
        }
    }
}

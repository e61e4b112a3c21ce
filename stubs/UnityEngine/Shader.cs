// Stand-in for UnityEngine.Shader: a named shader; there is no renderer to compile it for.
namespace UnityEngine
{
    public class Shader : Object
    {
        internal Shader()
        {
        }

        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}

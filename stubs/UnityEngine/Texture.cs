// Stand-in for UnityEngine.Texture: the base of Texture2D and RenderTexture, with size and wrap mode.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }
}

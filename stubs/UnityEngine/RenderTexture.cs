// Stand-in for UnityEngine.RenderTexture: a render target of a given size. Nothing is rendered
// (no renderer), so it holds no pixels and reads back blank.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.ARGB32)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public void Release()
        {
        }
    }
}

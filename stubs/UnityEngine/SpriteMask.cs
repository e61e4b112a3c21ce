// Stand-in for UnityEngine.SpriteMask: a renderer that masks by its sprite; it keeps the sprite.
namespace UnityEngine
{
    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }
}

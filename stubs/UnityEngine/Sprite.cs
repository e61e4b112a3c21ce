// Stand-in for UnityEngine.Sprite: a texture area for UI images, named after its texture.
namespace UnityEngine
{
    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.name = texture.name;
            return sprite;
        }
    }
}

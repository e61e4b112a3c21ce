/*
 * Pairs a render texture with a sub-area given as an offset and size in fractions of the texture,
 * defaulting to the whole texture. The integer overloads convert pixel values to those fractions.
 */
using UnityEngine;

namespace DalraDor
{
	public class TextureArea
	{
		public RenderTexture Texture { get; private set; }
		public Vector2 Offset { get; private set; }
		public Vector2 Size { get; private set; }

		public TextureArea(RenderTexture texture)
		{
			Texture = texture;
			Offset = Vector2.zero;
			Size = Vector2.one;
		}

		public TextureArea(RenderTexture texture, Vector2 offset, Vector2 size)
		{
			Texture = texture;
			Offset = offset;
			Size = size;
		}

		public void SetArea(Vector2 offset, Vector2 size)
		{
			Offset = offset;
			Size = size;
		}

		public void SetArea(int textureSize, Vector2Int offset, Vector2Int size)
		{
			// The Vector2Int values become floats before dividing, so textureSize 512 with offset
			// (128, 0) and size (256, 256) gives offset (0.25, 0) and size (0.5, 0.5).
			Offset = offset;
			Size = size;
			Offset /= textureSize;
			Size /= textureSize;
		}

		public void SetArea(int textureWidth, int textureHeight, Vector2Int offset, Vector2Int size)
		{
			Offset = new Vector2((float)offset.x / textureWidth, (float)offset.y / textureHeight);
			Size = new Vector2((float)size.x / textureWidth, (float)size.y / textureHeight);
		}
	}
}

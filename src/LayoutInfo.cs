using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DalraDor
{
	/// <summary>
	/// .atx のレイアウト (JSON): the image size, its texture files, the blocks cut from them and the
	/// attribute rectangles.
	/// </summary>
	public class LayoutInfo
	{
		/// <summary>
		/// A rectangle (sx, sy, w, h) of texture tex drawn at (ox, oy) of the image, as variant
		/// `variant` of part `part`.
		/// </summary>
		public class BlockInfo
		{
			public int id;
			public int part;
			public int variant;
			public int tex;
			public int sx;
			public int sy;
			[JsonPropertyName("w")]
			public int width;
			[JsonPropertyName("h")]
			public int height;
			[JsonPropertyName("ox")]
			public int offsetX;
			[JsonPropertyName("oy")]
			public int offsetY;
		}

		/// <summary>
		/// A named rectangle of the image, such as a point where something is placed.
		/// </summary>
		public class AttributeInfo
		{
			public int id;
			public int x;
			public int y;
			public int width;
			public int height;
			public int color;
		}

		public int width;
		public int height;
		public List<string> textures = new List<string>();
		public List<BlockInfo> blocks = new List<BlockInfo>();
		public List<AttributeInfo> attributes = new List<AttributeInfo>();

		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static LayoutInfo FromJson(string json)
		{
			return JsonSerializer.Deserialize<LayoutInfo>(json, options);
		}

		/// <summary>
		/// The layout of a plain picture: one block, which the reader sizes to the picture.
		/// </summary>
		public static LayoutInfo FromSingleTexture(string texture)
		{
			var layout = new LayoutInfo();
			layout.textures.Add(texture);
			layout.blocks.Add(new BlockInfo());
			return layout;
		}
	}
}

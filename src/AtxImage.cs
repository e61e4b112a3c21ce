using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// .atx 画像: the layout and its textures.
	/// </summary>
	public class AtxImage : AtxImageBase
	{
		public LayoutInfo Layout { get; private set; }
		public Texture2D[] texture2D { get; private set; }

		public AtxImage() : this(new LayoutInfo(), new Texture2D[0])
		{
		}

		public AtxImage(LayoutInfo layout, Texture2D[] textures)
		{
			Layout = layout;
			texture2D = textures;
			int size = 0;
			foreach (var t in textures)
			{
				size += t.width * t.height * 4;
			}
			DataSize = size;
		}

		/// <summary>
		/// Reads "base.atx" (the JSON layout, its textures named relative to it), else "base.png"
		/// as a one-block image. readFile answers a file name with its bytes, or null.
		/// </summary>
		public static AtxImage Read(string baseName, Func<string, byte[]> readFile, bool markNonReadable)
		{
			LayoutInfo layout;
			var atx = readFile(baseName + ".atx");
			if (atx != null)
			{
				layout = LayoutInfo.FromJson(Encoding.UTF8.GetString(atx));
			}
			else
			{
				layout = LayoutInfo.FromSingleTexture(baseName + ".png");
			}
			var textures = new Texture2D[layout.textures.Count];
			for (int i = 0; i < textures.Length; i++)
			{
				var data = readFile(layout.textures[i]);
				if (data == null)
				{
					return null;
				}
				textures[i] = new Texture2D(2, 2);
				textures[i].LoadImage(data, markNonReadable);
				textures[i].name = layout.textures[i];
			}
			if (atx == null)
			{
				layout.width = layout.blocks[0].width = textures[0].width;
				layout.height = layout.blocks[0].height = textures[0].height;
			}
			return new AtxImage(layout, textures);
		}

		/// <summary>
		/// The block with the id; null when there is none.
		/// </summary>
		public LayoutInfo.BlockInfo GetBlockInfo(string filename, int id)
		{
			return Layout.blocks.Find(b => b.id == id);
		}

		public List<LayoutInfo.AttributeInfo> GetAttributeInfoList()
		{
			return Layout.attributes;
		}

		public override void Dispose()
		{
			foreach (var t in texture2D)
			{
				UnityEngine.Object.Destroy(t);
			}
			texture2D = new Texture2D[0];
		}
	}
}

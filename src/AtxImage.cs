using System.Collections.Generic;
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
				Object.Destroy(t);
			}
			texture2D = new Texture2D[0];
		}
	}
}

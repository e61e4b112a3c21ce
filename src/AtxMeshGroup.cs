using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 画像のメッシュ: vertices, UVs and triangles of the drawn blocks; the triangles of texture k
	/// of TextureSets run from StartIndex[k] to StartIndex[k + 1] in IndexList.
	/// </summary>
	public class AtxMeshGroup
	{
		/// <summary>
		/// The textures of one image, in submesh order.
		/// </summary>
		public class TextureSet
		{
			public AtxImageBase AtxImage { get; set; }
			public List<int> TextureIndexList { get; } = new List<int>();
		}

		public List<Vector3> Vertices { get; } = new List<Vector3>();
		public List<Vector2> Uvs { get; } = new List<Vector2>();
		public List<int> IndexList { get; } = new List<int>();
		public List<int> StartIndex { get; } = new List<int>();
		public List<TextureSet> TextureSets { get; } = new List<TextureSet>();
	}
}

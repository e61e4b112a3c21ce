/*
 * Builds a mesh from the chosen blocks of an .atx image. A subclass supplies the file reader and
 * the mesh group type. Load picks the blocks, either by the dif's variants (reading the image
 * named in its first field) or by id from an image given at construction. BuildMesh then groups
 * the blocks by texture, and AddQuad writes one quad for each block. The mesh, bounds and
 * rectangles are filled only by a Load that returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 表示する画像の情報: what to draw of an .atx image, either a dif "base,v0,v1,..." (variant
	/// v_i of part i, variant 0 of the parts not given) or one block by id. Load builds the mesh
	/// in image pixels, Y going down as negative Y.
	/// </summary>
	public abstract class AtxFileInfo
	{
		private readonly string dif;
		/// <summary>
		/// The dif constructor leaves this at -1, which makes Load parse the dif instead of looking
		/// up a block id.
		/// </summary>
		private readonly int id = -1;
		private readonly bool posMode = true;
		private AtxMeshGroup meshGroup;

		public AtxImage atxImage { get; private set; }
		public ImageFlipAttribute imageFlipAttribute { get; private set; }
		public bool IsTextureReadable { get; set; }

		public Vector2 Anchor { get; private set; } = Vector2.zero;
		public Rect BoundingBox { get; private set; }
		public List<RectInt> RectangleList { get; private set; } = new List<RectInt>();

		public List<Vector3> Vertices { get { return meshGroup.Vertices; } }
		public List<Vector2> Uvs { get { return meshGroup.Uvs; } }
		public List<int> IndexList { get { return meshGroup.IndexList; } }
		public int[] StartIndex { get { return meshGroup.StartIndex.ToArray(); } }
		public AtxMeshGroup.TextureSet[] TextureSets { get { return meshGroup.TextureSets.ToArray(); } }
		/// <summary>
		/// This is zero before Load. After Load it is one less than StartIndex's count, because
		/// BuildMesh closes that list with a final entry.
		/// </summary>
		public int TextureCount { get { return meshGroup == null ? 0 : meshGroup.StartIndex.Count - 1; } }

		protected AtxFileInfo(string dif, ImageFlipAttribute flip)
		{
			this.dif = dif;
			imageFlipAttribute = flip;
		}

		/// <param name="posMode">true: the block stays at its place in the image; false: at the origin.</param>
		protected AtxFileInfo(AtxImageBase atx, string filename, int id, ImageFlipAttribute flip, bool posMode)
		{
			// An image that is not an AtxImage becomes null here, so Load then returns false.
			atxImage = atx as AtxImage;
			dif = filename;
			this.id = id;
			this.posMode = posMode;
			imageFlipAttribute = flip;
		}

		public abstract AtxMeshGroup NewAtxMeshGroup();

		protected abstract AtxImageBase ReadAtxImageFromFile(string baseName);

		/// <summary>
		/// False when the image cannot be read or nothing of it is drawn.
		/// </summary>
		public bool Load()
		{
			var blocks = new List<LayoutInfo.BlockInfo>();
			if (id < 0)
			{
				var parts = (dif ?? "").Split(',');
				atxImage = ReadAtxImageFromFile(parts[0].Trim()) as AtxImage;
				if (atxImage == null)
				{
					return false;
				}
				foreach (var block in atxImage.Layout.blocks)
				{
					int variant = 0;
					// Part p takes its variant from field p + 1. With dif "face,2", a block of
					// part 0 needs variant 2, while parts 1 and up need variant 0. An unparsable
					// field also means variant 0, since TryParse leaves 0 on failure.
					if (block.part + 1 < parts.Length)
					{
						int.TryParse(parts[block.part + 1], out variant);
					}
					if (block.variant == variant)
					{
						blocks.Add(block);
					}
				}
			}
			else
			{
				if (atxImage == null)
				{
					return false;
				}
				blocks.AddRange(atxImage.Layout.blocks.FindAll(b => b.id == id));
			}
			if (blocks.Count == 0)
			{
				return false;
			}
			BuildMesh(blocks);
			return true;
		}

		private void BuildMesh(List<LayoutInfo.BlockInfo> blocks)
		{
			meshGroup = NewAtxMeshGroup();
			var set = new AtxMeshGroup.TextureSet { AtxImage = atxImage };
			meshGroup.TextureSets.Add(set);
			RectangleList = new List<RectInt>();
			Rect bounds = new Rect();

			// The set is sorted, so each texture becomes one submesh in ascending index order,
			// with all its blocks under a single StartIndex entry.
			var textures = new SortedSet<int>();
			foreach (var block in blocks)
			{
				textures.Add(block.tex);
			}
			foreach (var tex in textures)
			{
				set.TextureIndexList.Add(tex);
				// With three blocks on texture 0 and one on texture 1, at six indices per quad,
				// StartIndex ends as 0, 18, 24.
				meshGroup.StartIndex.Add(meshGroup.IndexList.Count);
				var texture = tex < atxImage.texture2D.Length ? atxImage.texture2D[tex] : null;
				// A missing or zero-sized texture falls back to the layout size for normalising
				// the UVs. For example, a block at sx 256 on a 1024-wide texture starts at u 0.25.
				float tw = texture != null && texture.width > 0 ? texture.width : atxImage.Layout.width;
				float th = texture != null && texture.height > 0 ? texture.height : atxImage.Layout.height;
				foreach (var block in blocks)
				{
					if (block.tex != tex)
					{
						continue;
					}
					var rect = new RectInt(posMode ? block.offsetX : 0, posMode ? block.offsetY : 0, block.width, block.height);
					AddQuad(rect, new Rect(block.sx / tw, block.sy / th, block.width / tw, block.height / th));
					// The first rectangle seeds the bounds. Otherwise the default empty Rect would
					// stretch them to take in (0, 0).
					if (RectangleList.Count == 0)
					{
						bounds = new Rect(rect.x, rect.y, rect.width, rect.height);
					}
					else
					{
						float xMin = Math.Min(bounds.xMin, rect.xMin), yMin = Math.Min(bounds.yMin, rect.yMin);
						float xMax = Math.Max(bounds.xMax, rect.xMax), yMax = Math.Max(bounds.yMax, rect.yMax);
						bounds = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
					}
					RectangleList.Add(rect);
				}
			}
			meshGroup.StartIndex.Add(meshGroup.IndexList.Count);
			BoundingBox = bounds;
		}

		/// <summary>
		/// Corners top-left, bottom-right, top-right, bottom-left; triangles (0,3,1) and (0,1,2).
		/// The UV rect is measured from the texture's top-left.
		/// </summary>
		private void AddQuad(RectInt rect, Rect uv)
		{
			int start = meshGroup.Vertices.Count;
			meshGroup.Vertices.Add(new Vector3(rect.xMin, -rect.yMin, 0));
			meshGroup.Vertices.Add(new Vector3(rect.xMax, -rect.yMax, 0));
			meshGroup.Vertices.Add(new Vector3(rect.xMax, -rect.yMin, 0));
			meshGroup.Vertices.Add(new Vector3(rect.xMin, -rect.yMax, 0));
			// V is flipped with 1 - y because the uv rect counts from the texture's top, while UV
			// coordinates count from its bottom.
			meshGroup.Uvs.Add(new Vector2(uv.xMin, 1 - uv.yMin));
			meshGroup.Uvs.Add(new Vector2(uv.xMax, 1 - uv.yMax));
			meshGroup.Uvs.Add(new Vector2(uv.xMax, 1 - uv.yMin));
			meshGroup.Uvs.Add(new Vector2(uv.xMin, 1 - uv.yMax));
			meshGroup.IndexList.AddRange(new[] { start, start + 3, start + 1, start, start + 1, start + 2 });
		}
	}
}

/*
 * MonoBehaviour that registers itself as the static Instance when constructed and builds a shared
 * white quad mesh when Initialize is called. It runs Resources.UnloadUnusedAssets and a garbage
 * collection on the first Update after ResourceRelease requests them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalraDor
{
	using Graphic;

	public class SystemResource : MonoBehaviour
	{
		[SerializeField] public Sprite whiteSprite;

		public Mesh whiteMesh { get; private set; }

		private bool reservedResourceRelease;

		public static SystemResource Instance { get; private set; }

		public SystemResource()
		{
			Instance = this;
			reservedResourceRelease = false;
		}

		public void Initialize()
		{
			// 真っ白なメッシュの作成
			CreateWhiteMesh();
		}

		/// <summary>
		/// Several ResourceRelease calls before the next Update lead to a single unload and
		/// collection.
		/// </summary>
		private void Update()
		{
			if (reservedResourceRelease)
			{
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				reservedResourceRelease = false;
			}
		}

		private Texture2D CreateTexture2D(Color color)
		{
			Vector2Int size = new Vector2Int(1, 1);
			Texture2D texture = new Texture2D(size.x, size.y, TextureFormat.ARGB32, false);
			texture.SetPixel(0, 0, color);
			texture.Apply();

			return texture;
		}

		public void ResourceRelease()
		{
			// Resource.UnloadUnusedAssetsはフレーム実行中に実行できないためリザーブする
			reservedResourceRelease = true;
		}

		private void CreateWhiteMesh()
		{
			// A 1x1 quad centered on the origin at z 999, split into triangles 0-3-1 and 0-1-2
			// along the diagonal from (-0.5, -0.5) to (0.5, 0.5).
			whiteMesh = new Mesh();

			List<Vector3> vertices = new List<Vector3>();
			vertices.Add(new Vector3(-0.5f, -0.5f, 999.0f));
			vertices.Add(new Vector3(0.5f, 0.5f, 999.0f));
			vertices.Add(new Vector3(0.5f, -0.5f, 999.0f));
			vertices.Add(new Vector3(-0.5f, 0.5f, 999.0f));
			
			List<int> triangles = new List<int>();
			triangles.Add(0);
			triangles.Add(3);
			triangles.Add(1);
			triangles.Add(0);
			triangles.Add(1);
			triangles.Add(2);

			whiteMesh.subMeshCount = 1;
			whiteMesh.SetVertices(vertices);
			whiteMesh.SetTriangles(triangles, 0);

			whiteMesh.RecalculateBounds();
			whiteMesh.RecalculateNormals();
		}
	}
}

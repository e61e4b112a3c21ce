/*
 * Shows one texture as a quad under this GameObject. SetImage first clears any earlier quad, then
 * builds a mesh of the texture's pixel size with an unlit transparent material, and records a
 * bounding box and one covering rectangle. SetRenderingOrder has an effect only once a quad has
 * been built.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 一枚のテクスチャの表示: a quad of the texture's size hanging down from the origin.
	/// </summary>
	public class SimpleImageGameObject : MonoBehaviour
	{
		private CsGraphicSimpleTexture OwnerGraphic;
		private GameObject rendererObject;
		private MeshRenderer meshRenderer;
		private readonly List<RectInt> rectangleList = new List<RectInt>();

		public Rect boundingBox { get; private set; }
		public IReadOnlyList<RectInt> RectangleList { get { return rectangleList; } }
		public CsPlane Plane { get; private set; }

		public void Initialize(CsGraphicSimpleTexture graphic)
		{
			OwnerGraphic = graphic;
		}

		public void ClearObject()
		{
			rectangleList.Clear();
			boundingBox = Rect.zero;
			if (rendererObject != null)
			{
				Destroy(rendererObject);
				rendererObject = null;
				meshRenderer = null;
			}
		}

		public bool SetImage(Texture2D texture)
		{
			// Clearing first means that a null texture leaves no image, a zero bounding box and an
			// empty rectangle list.
			ClearObject();
			if (texture == null)
			{
				return false;
			}
			var mesh = new Mesh();
			// Corners are in pixels with Y going down; a 256×128 texture gives (0,0), (256,-128),
			// (256,0) and (0,-128). The UVs put the texture's top-left at vertex 0, and both
			// triangles share the diagonal from vertex 0 to vertex 1.
			mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(texture.width, -texture.height, 0), new Vector3(texture.width, 0, 0), new Vector3(0, -texture.height, 0) };
			mesh.uv = new[] { new Vector2(0, 1), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 0) };
			mesh.SetTriangles(new[] { 0, 3, 1, 0, 1, 2 }, 0);

			rendererObject = new GameObject("SimpleImage");
			rendererObject.AddComponent<MeshFilter>().sharedMesh = mesh;
			meshRenderer = rendererObject.AddComponent<MeshRenderer>();
			var material = new Material(Shader.Find("Unlit/Transparent"));
			material.mainTexture = texture;
			meshRenderer.material = material;
			rendererObject.transform.SetParent(transform, false);

			boundingBox = new Rect(0, 0, texture.width, texture.height);
			rectangleList.Add(new RectInt(0, 0, texture.width, texture.height));
			return true;
		}

		public void ChangePlane(CsPlane plane)
		{
			Plane = plane;
		}

		public void SetRenderingOrder(int order)
		{
			if (meshRenderer != null)
			{
				meshRenderer.sortingOrder = order;
			}
		}
	}
}

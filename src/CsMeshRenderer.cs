using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// メッシュ描画の基本: the object carries a MeshFilter and a MeshRenderer; the setters fill
	/// its mesh and materials.
	/// </summary>
	public class CsMeshRenderer : MonoBehaviour
	{
		private MeshFilter meshFilter;

		protected MeshRenderer MeshRenderer { get; private set; }

		protected virtual void Awake()
		{
			meshFilter = gameObject.GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
			MeshRenderer = gameObject.GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
		}

		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
		}

		/// <summary>
		/// The submesh count follows the number of materials.
		/// </summary>
		public void SetMaterials(Material[] materials)
		{
			MeshRenderer.materials = materials;
			meshFilter.mesh.subMeshCount = materials.Length;
		}

		public void SetVertices(Vector3[] vertices)
		{
			meshFilter.mesh.vertices = vertices;
		}

		public void SetUVs(Vector2[] uvs)
		{
			meshFilter.mesh.uv = uvs;
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			meshFilter.mesh.SetTriangles(triangles, submesh);
		}

		/// <summary>
		/// Sets "_Color" of every material.
		/// </summary>
		public virtual void SetColor(Color32 color)
		{
			foreach (var material in MeshRenderer.materials)
			{
				material.SetColor("_Color", color);
			}
		}
	}
}

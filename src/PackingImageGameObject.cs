using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 複数メッシュの表示: one child object per mesh container, ordered by priority.
	/// </summary>
	public class PackingImageGameObject : MonoBehaviour
	{
		private class Entry
		{
			public float Priority;
			public CsGraphicMeshContainer Mesh;
			public GameObject RendererObject;
		}

		private CsGraphicMeshPacking OwnerGraphic;
		private readonly Dictionary<int, Entry> entries = new Dictionary<int, Entry>();
		private string stencilMaterial;
		private string nonStencilMaterial;
		private int renderingOrder;

		public CsPlane Plane { get; private set; }

		/// <summary>
		/// The attribute rectangles of the packed images; none are kept.
		/// </summary>
		public List<LayoutInfo.AttributeInfo> Attribute { get; private set; }

		public void Initialize(CsGraphicMeshPacking graphic)
		{
			OwnerGraphic = graphic;
		}

		public void ClearObject()
		{
			foreach (var entry in entries.Values)
			{
				Destroy(entry.RendererObject);
			}
			entries.Clear();
		}

		public void ChangePlane(CsPlane plane)
		{
			Plane = plane;
		}

		public void AddMeshContainer(int id, float priority, CsGraphicMeshContainer mesh)
		{
			EraseMeshContainer(id);
			entries[id] = new Entry { Priority = priority, Mesh = mesh };
			UpdateMeshContainer(id);
		}

		/// <summary>
		/// Rebuilds the child of the container from its current mesh and textures.
		/// </summary>
		public void UpdateMeshContainer(int id)
		{
			if (!entries.TryGetValue(id, out var entry))
			{
				return;
			}
			if (entry.RendererObject != null)
			{
				Destroy(entry.RendererObject);
			}
			var go = new GameObject("PackingMesh : " + id);
			go.AddComponent<MeshFilter>().sharedMesh = entry.Mesh.modelMesh;
			var meshRenderer = go.AddComponent<MeshRenderer>();
			var textures = entry.Mesh.Textures ?? new Texture2D[0];
			var materials = new Material[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				materials[i] = new Material(Shader.Find("Unlit/Transparent"));
				materials[i].name = entry.Mesh.enableStencil ? stencilMaterial : nonStencilMaterial;
				materials[i].mainTexture = textures[i];
			}
			meshRenderer.materials = materials;
			go.transform.SetParent(transform, false);
			go.transform.localPosition = new Vector3(0, 0, -entry.Priority);
			entry.RendererObject = go;
			SetRenderingOrder(renderingOrder);
			ApplyStatus(entry);
		}

		/// <summary>
		/// The owner's colour (times its tone, alpha from the colour) and display, on every mesh, as
		/// an atlas picture takes them.
		/// </summary>
		public void ApplyStatus()
		{
			foreach (var entry in entries.Values)
			{
				ApplyStatus(entry);
			}
		}

		private void ApplyStatus(Entry entry)
		{
			var status = OwnerGraphic.Status;
			Color32 color = status.Color;
			var mix = new Color(color.r * status.Tone.r / 255.0f, color.g * status.Tone.g / 255.0f, color.b * status.Tone.b / 255.0f, color.a / 255.0f);
			foreach (var material in entry.RendererObject.GetComponent<MeshRenderer>().materials)
			{
				material.SetColor("_Color", mix);
			}
			entry.RendererObject.SetActive(status.IsDisplay);
		}

		public void EraseMeshContainer(int id)
		{
			if (entries.TryGetValue(id, out var entry))
			{
				Destroy(entry.RendererObject);
				entries.Remove(id);
			}
		}

		public void SetMaterial(string stencil, string nonstencil)
		{
			stencilMaterial = stencil;
			nonStencilMaterial = nonstencil;
		}

		/// <summary>
		/// Higher priorities draw later.
		/// </summary>
		public void SetRenderingOrder(int order)
		{
			renderingOrder = order;
			var list = new List<Entry>(entries.Values);
			list.Sort((a, b) => a.Priority.CompareTo(b.Priority));
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].RendererObject != null)
				{
					list[i].RendererObject.GetComponent<MeshRenderer>().sortingOrder = order + i;
				}
			}
		}

		/// <summary>
		/// Drawing happens in the renderer, which is not rebuilt; nothing to do here.
		/// </summary>
		public void RenderingNow()
		{
		}
	}
}

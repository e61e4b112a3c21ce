using System.Collections.Generic;
using UnityEngine;
using DalraDor.Script;

namespace DalraDor
{
	/// <summary>
	/// VRAM: an off-screen canvas at VramPosition of the VRAM area of the world map. Planes set
	/// their area in it and mark the rectangles that must be drawn again; Update takes the marks.
	/// </summary>
	public class CsVram
	{
		public string KeyName { get; private set; }
		public VramGameObject VramGameObject { get; private set; }
		public Vector2Int VramPosition { get; private set; }
		public Vector2Int VramSize { get; private set; }
		public Color32 BackgroundColor { get; private set; }

		/// <summary>
		/// The area of each plane drawn into this VRAM.
		/// </summary>
		public Dictionary<CsPlaneBase, RectInt> PlaneAreas { get; } = new Dictionary<CsPlaneBase, RectInt>();

		/// <summary>
		/// Rectangles in VRAM coordinates to draw again at the next Update.
		/// </summary>
		public List<RectInt> InvalidRects { get; } = new List<RectInt>();

		public CsVram(string keyName, Vector2Int position, Vector2Int size, GameObject parent)
		{
			KeyName = keyName;
			VramPosition = position;
			VramSize = size;
			var go = new GameObject();
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			VramGameObject = go.AddComponent<VramGameObject>();
			VramGameObject.Initialize(this);
		}

		public void OnChangeWorldMap(WorldMapArea area)
		{
			VramGameObject.transform.localPosition = area.Min;
		}

		public void SetBackgroundColor(Color32 color)
		{
			BackgroundColor = color;
		}

		public void SetPlane(CsPlaneBase plane, Vector2Int position, Vector2Int size)
		{
			PlaneAreas[plane] = new RectInt(position, size);
		}

		/// <summary>
		/// The rectangles are in the plane's coordinates; they are moved to the plane's area.
		/// </summary>
		public void InvallidateVramRect(CsPlaneBase plane, IList<RectInt> rects)
		{
			PlaneAreas.TryGetValue(plane, out var area);
			foreach (var rect in rects)
			{
				InvalidRects.Add(new RectInt(rect.position + area.position, rect.size));
			}
		}

		public void Update()
		{
			InvalidRects.Clear();
		}
	}
}

using UnityEngine;

namespace DalraDor.Status
{
	/// <summary>
	/// グラフィックの表示状態のセット: the pending image request (a file, or a colour box) with
	/// its flip attribute.
	/// </summary>
	public class GraphicVisualStatusSet : CommonVisualStatusSet
	{
		public string FileName { get; set; } = "";
		public ImageFlipAttribute Attribute { get; set; }
		/// <summary>The colour box's colour: the status colour, which its material takes.</summary>
		public Color32 Color { get { return newVisualStatus.Color; } set { newVisualStatus.Color = value; } }
		public Vector2 BoxSize { get; set; }
		/// <summary>A file read is requested.</summary>
		public bool IsLoaded { get; set; }
		/// <summary>A colour box is requested.</summary>
		public bool IsCreated { get; set; }
		/// <summary>GraphicController.Update applies this graphic's status once.</summary>
		public bool IsManualUpdate { get; set; }

		public GraphicVisualStatus newGraphicStatus { get { return (GraphicVisualStatus)newVisualStatus; } }

		protected override CommonVisualStatus CreateStatus()
		{
			return new GraphicVisualStatus();
		}
	}
}

using UnityEngine;

namespace DalraDor.Status
{
	/// <summary>
	/// 表示状態: position, shift, anchor and rotation in script coordinates (Y down), scale,
	/// colour (alpha in Color.a), tone and display.
	/// </summary>
	public class CommonVisualStatus
	{
		public Vector3 Position;
		public Vector3 Shift;
		public Vector3 Anchor;
		public Vector3 Rotate;
		public Vector3 Scale = Vector3.one;
		public Color32 Color = new Color32(255, 255, 255, 255);
		public Color Tone = UnityEngine.Color.white;
		public bool IsDisplay;

		/// <summary>
		/// Set by SetUpdate; the next GetUpdate calls of the set report every value as changed.
		/// </summary>
		public bool IsUpdate { get; private set; }

		public void SetUpdate()
		{
			IsUpdate = true;
		}

		public void ResetUpdate()
		{
			IsUpdate = false;
		}

		/// <summary>
		/// Back to the defaults: origin, scale 1, white, hidden.
		/// </summary>
		public virtual void Clear()
		{
			Position = Vector3.zero;
			Shift = Vector3.zero;
			Anchor = Vector3.zero;
			Rotate = Vector3.zero;
			Scale = Vector3.one;
			Color = new Color32(255, 255, 255, 255);
			Tone = UnityEngine.Color.white;
			IsDisplay = false;
		}

		public virtual void Copy(CommonVisualStatus src)
		{
			Position = src.Position;
			Shift = src.Shift;
			Anchor = src.Anchor;
			Rotate = src.Rotate;
			Scale = src.Scale;
			Color = src.Color;
			Tone = src.Tone;
			IsDisplay = src.IsDisplay;
		}
	}
}

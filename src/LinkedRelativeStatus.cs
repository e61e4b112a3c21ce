using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// レイヤーに結びつけた相対ステータス
	/// </summary>
	public class LinkedRelativeStatus
	{
		public RelativeStatus RelativeStatus { get; private set; }

		public LinkedRelativeStatus(RelativeStatus relativeStatus)
		{
			RelativeStatus = relativeStatus;
		}

		/// <summary>
		/// Adds the relative position (Y flipped to Unity's up) and rotation, and multiplies the
		/// scale.
		/// </summary>
		public void AddStatus(ref Vector3 position, ref Vector3 rotate, ref Vector3 scale)
		{
			var status = RelativeStatus.VisualStatusSet.Now;
			position += status.Position.FlipY() + status.Shift.FlipY();
			rotate += status.Rotate;
			scale = Vector3.Scale(scale, status.Scale);
		}
	}
}

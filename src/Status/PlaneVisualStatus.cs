using UnityEngine;

namespace DalraDor.Status
{
	/// <summary>
	/// プレーンの表示状態
	/// </summary>
	public class PlaneVisualStatus : CommonVisualStatus
	{
		/// <summary>
		/// The rotation of Rotate, combined X, then Y, then Z about back, as the planes apply it.
		/// </summary>
		public Quaternion Quaternion
		{
			get
			{
				var q = Quaternion.AngleAxis(Rotate.x, Vector3.right);
				q *= Quaternion.AngleAxis(Rotate.y, Vector3.up);
				q *= Quaternion.AngleAxis(Rotate.z, Vector3.back);
				return q;
			}
		}
	}
}

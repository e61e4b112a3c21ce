using UnityEngine;

namespace DalraDor.Controller
{
	/// <summary>
	/// 一部の成分だけを持つベクトル: X and Y are given; Z keeps the value it is applied to.
	/// </summary>
	public class VectorMask
	{
		private readonly Vector2 value;

		public VectorMask(Vector2 value)
		{
			this.value = value;
		}

		public Vector3 Apply(Vector3 current)
		{
			return new Vector3(value.x, value.y, current.z);
		}
	}
}

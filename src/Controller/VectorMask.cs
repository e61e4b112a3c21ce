using UnityEngine;

namespace DalraDor.Controller
{
	/// <summary>
	/// 一部の成分だけを持つベクトル: the components not given keep the value they are applied to.
	/// </summary>
	public class VectorMask
	{
		private readonly Vector3 value;
		private readonly bool[] given;

		public VectorMask(Vector2 value)
		{
			this.value = value;
			given = new[] { true, true, false };
		}

		public VectorMask(Vector3 value)
		{
			this.value = value;
			given = new[] { true, true, true };
		}

		public Vector3 Apply(Vector3 current)
		{
			return new Vector3(given[0] ? value.x : current.x, given[1] ? value.y : current.y, given[2] ? value.z : current.z);
		}
	}
}

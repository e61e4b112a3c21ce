using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// ワールドマップ上の領域: Min is the top-left corner, Max the bottom-right (Y up).
	/// </summary>
	public struct WorldMapArea
	{
		public Vector3 Min;
		public Vector3 Max;
	}
}

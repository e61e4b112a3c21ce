using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// The GameObject side of a CsLayer.
	/// </summary>
	public class LayerGameObject : MonoBehaviour
	{
		public CsLayer OwnerLayer { get; private set; }

		public void Initialize(CsLayer layer)
		{
			OwnerLayer = layer;
		}
	}
}

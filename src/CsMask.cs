using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 画面遷移のマスク: the transition mask of a layer set.
	/// </summary>
	public class CsMask : MonoBehaviour
	{
		public CsLayerSet OwnerLayerSet { get; private set; }

		public void Initialize(CsLayerSet layerSet)
		{
			OwnerLayerSet = layerSet;
			name = "TransitionMask : " + layerSet.Name;
		}
	}
}

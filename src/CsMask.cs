using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 画面遷移のマスク: the transition mask of a layer set; a mask texture with a threshold
	/// (no renderer stands behind it here).
	/// </summary>
	public class CsMask : MonoBehaviour
	{
		public CsLayerSet OwnerLayerSet { get; private set; }
		public Texture2D MaskTexture { get; private set; }
		public float Level { get; private set; }

		public void Initialize(CsLayerSet layerSet)
		{
			OwnerLayerSet = layerSet;
			name = "TransitionMask : " + layerSet.Name;
		}
	}
}

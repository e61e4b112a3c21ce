using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 入れ物のレイヤー: a layer that only holds other layers, such as the root layer of a layer
	/// set. Its GameObject is the parent of the inner layers' objects.
	/// </summary>
	public class CsLayer : CsGameObjectLayer
	{
		public LayerGameObject LayerGameObject { get; private set; }

		public CsLayer()
		{
			LayerType = LayerType.Layer;
			BaseGameObject = new GameObject("Layer");
			LayerGameObject = BaseGameObject.AddComponent<LayerGameObject>();
			LayerGameObject.Initialize(this);
		}

		/// <summary>
		/// Makes this layer the root of the layer set: its object goes under the set's object.
		/// </summary>
		public void SetRootLayer(CsLayerSet layerSet)
		{
			LayerName = layerSet.Name;
			BaseGameObject.name = "RootLayer : " + layerSet.Name;
			BaseGameObject.transform.SetParent(layerSet.transform, false);
		}
	}
}

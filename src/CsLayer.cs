using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 入れ物のレイヤー: a layer that only holds other layers, such as the root layer of a layer
	/// set. Its GameObject is the parent of the inner layers' objects.
	/// </summary>
	public class CsLayer : CsLayerBase
	{
		public LayerGameObject LayerGameObject { get; private set; }

		public CsLayer()
		{
			LayerType = LayerType.Layer;
			BaseGameObject = new GameObject("Layer");
			LayerGameObject = BaseGameObject.AddComponent<LayerGameObject>();
			LayerGameObject.Initialize(this);
		}

		public override void Dispose()
		{
			if (!isDispose && BaseGameObject != null)
			{
				Object.Destroy(BaseGameObject);
				BaseGameObject = null;
				LayerGameObject = null;
			}
			base.Dispose();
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

		protected override void OnChangeParent(CsLayerBase parentLayer)
		{
			base.OnChangeParent(parentLayer);
			if (parentLayer.BaseGameObject != null)
			{
				BaseGameObject.transform.SetParent(parentLayer.BaseGameObject.transform, false);
			}
		}
	}
}

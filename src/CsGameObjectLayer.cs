using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// A layer that owns its BaseGameObject: the object goes under the parent layer's object and
	/// is destroyed with the layer.
	/// </summary>
	public abstract class CsGameObjectLayer : CsLayerBase
	{
		public override void Dispose()
		{
			if (!isDispose && BaseGameObject != null)
			{
				Object.Destroy(BaseGameObject);
				BaseGameObject = null;
			}
			base.Dispose();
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

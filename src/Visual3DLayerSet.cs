namespace DalraDor
{
	/// <summary>
	/// 3D表示のレイヤーセット
	/// </summary>
	public class Visual3DLayerSet : CsLayerSet
	{
		public Visual3DLayerSet()
		{
			LayerSetType = LayerSetType.Visual3D;
			Name = "Visual3DLayerSet";
		}

		/// <summary>
		/// The layer directly under the root whose name is given; null when there is none.
		/// </summary>
		public CsLayer GetNamedLayer(string name)
		{
			if (RootLayer == null)
			{
				return null;
			}
			foreach (var layer in RootLayer.InnerLayers)
			{
				if (layer is CsLayer named && named.LayerName == name)
				{
					return named;
				}
			}
			return null;
		}
	}
}

/*
 * A layer set for 2D display, tagged Visual2D and given a fixed name.
 */
namespace DalraDor
{
	/// <summary>
	/// 2D表示のレイヤーセット
	/// </summary>
	public class Visual2DLayerSet : CsLayerSet
	{
		public Visual2DLayerSet()
		{
			LayerSetType = LayerSetType.Visual2D;
			Name = "Visual2DLayerSet";
		}
	}
}

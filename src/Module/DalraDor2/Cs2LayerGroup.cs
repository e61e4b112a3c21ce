using System.Collections.Generic;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// The layers a scene's commands move: its graphics and planes. An effect wait lasts while
	/// one of them runs a one-shot motion.
	/// </summary>
	public class Cs2LayerGroup
	{
		public IEnumerable<CsLayerBase> GetLayers()
		{
			foreach (CsGraphic graphic in KeyManager<GraphicManager, CsGraphic>.Instance.Values)
			{
				yield return graphic;
			}
			foreach (CsPlaneBase plane in KeyManager<PlaneManager, CsPlaneBase>.Instance.Values)
			{
				yield return plane;
			}
		}

		public void ClearMotion()
		{
			foreach (CsLayerBase layer in new List<CsLayerBase>(this.GetLayers()))
			{
				layer.ClearMotion();
			}
		}
	}
}

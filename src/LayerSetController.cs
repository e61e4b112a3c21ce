/*
 * Singleton that keeps a reference to the layer-set manager and exposes redraw and wipe commands
 * with an optional time that defaults to -1.
 */
using DalraDor;
using UnityEngine;

public class LayerSetController : SingletonClass<LayerSetController>
{
	public void Initialize()
	{
	}

	public void CommandRdraw(float time = -1f)
	{
	}

	public void CommandWipe(string wipeFileName, float time = -1f)
	{
	}

	private LayerSetManager layerSetManager = KeyManager<LayerSetManager, CsLayerSet>.Instance;
}

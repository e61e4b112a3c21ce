// Host example, continued: the objects a Unity scene holds beside the engine root (the develop
// panels) and the prefabs a job instantiates (the add-on dialog). Unity builds them from scene
// and prefab assets; here they are made with just the children the engine looks up.
using UnityEngine;

namespace Player
{
	public static class ScenePanels
	{
		/// <summary>
		/// Builds the scene's panels and registers the prefabs; engine is the root object, still
		/// inactive, whose references are set here.
		/// </summary>
		public static void Build(GameObject engine)
		{
		}
	}
}

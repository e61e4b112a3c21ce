/*
 * Looks after the registered planes (CsPlaneBase) as a group: it sets up the screen VRAMs, ends
 * their one-shot motions, hides or clears them all, and looks them up by key. Every pass reads the
 * shared PlaneManager instance, so it covers whatever planes are registered when it is called.
 * TerminateOneshotMotion and IsTerminateOneshotMotion work as a pair: the first ends the motions
 * of each plane with no continuation motion, and the second reports whether those planes have all
 * ended.
 */
using UnityEngine;
using DalraDor.Script;

namespace DalraDor.Controller
{
	/// <summary>
	/// プレーンのコントローラ
	/// </summary>
	public class PlaneController : SingletonClass<PlaneController>
	{
		private PlaneManager planeManager = KeyManager<PlaneManager, CsPlaneBase>.Instance;

		/// <summary>
		/// Creates the game and the system VRAM, each the size of the screen, under the engine's
		/// "VRAM" object.
		/// </summary>
		public void Initialize()
		{
			var systemData = SingletonClass<SystemData>.Instance;
			var size = new Vector2Int((int)systemData.ScreenResolution.x, (int)systemData.ScreenResolution.y);
			var parent = SingletonMonoBehaviour<DalraDor>.Instance.VramGameObject;
			var vramManager = KeyManager<VramManager, CsVram>.Instance;

			// The game VRAM sits at the origin, and the system VRAM sits one screen height below
			// it: a 1280x720 screen puts the system VRAM at (0, 720), so the two areas never
			// overlap.
			systemData.CurrentVram = new CsVram(VramManager.strDefault, Vector2Int.zero, size, parent);
			vramManager.Add(VramManager.strDefault, systemData.CurrentVram);
			systemData.SystemVram = new CsVram("system", new Vector2Int(0, size.y), size, parent);
			vramManager.Add("system", systemData.SystemVram);
			var worldMap = SingletonClass<WorldMapManager>.Instance;
			worldMap.Vram.Add(systemData.CurrentVram);
			worldMap.Vram.Add(systemData.SystemVram);
		}

		public CsPlaneBase GetPlaneFromKey(string key)
		{
			// An unknown key gives null instead of reaching the indexer.
			return planeManager.ContainsKey(key) ? planeManager[key] : null;
		}

		/// <summary>
		/// Planes with a continuation motion are left alone; the others have their motions ended
		/// and applied.
		/// </summary>
		public void TerminateOneshotMotion()
		{
			foreach (CsPlaneBase plane in planeManager.Values)
			{
				if (plane.IsIncludeContinuation == false && plane.GetMotionList().Count > 0)
				{
					// The motion is stepped by zero time both before and after it is terminated,
					// so the status holds its end values before the list is cleared and
					// UpdateStatus applies them.
					plane.UpdateMotion(0.0f);
					plane.TerminateMotion();
					plane.UpdateMotion(0.0f);
					plane.ClearMotion();
					plane.UpdateStatus();
				}
			}
		}

		public bool IsTerminateOneshotMotion()
		{
			// With no planes registered, or with only continuation planes, this returns true.
			foreach (CsPlaneBase plane in planeManager.Values)
			{
				if (plane.IsIncludeContinuation == false && plane.IsTerminateMotion == false)
				{
					return false;
				}
			}
			return true;
		}

		public void TemporaryHideAll(bool hide)
		{
			foreach (CsPlaneBase plane in planeManager.Values)
			{
				plane.TemporaryHide(hide);
			}
		}

		public void InvalidateAll()
		{
			planeManager.Invalidate();
		}

		public void CommandClearAll()
		{
			foreach (CsPlaneBase plane in planeManager.Values)
			{
				plane.ClearPlane();
			}
		}
	}
}

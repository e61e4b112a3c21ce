using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;
using DalraDor.Module.FeScript;
using DalraDor.Script;

namespace DalraDor.Module
{
	/// <summary>
	/// The FeScript screen module: it makes TaskFeScript the task of the "FeScript" script model,
	/// and its static FeScript starts screen scripts and holds what their players share: the
	/// images they read and the pool of button planes.
	/// </summary>
	public class ModuleFeScript : ModuleBase
	{
		public const string ScriptModelName = "FeScript";

		public override void Initialize()
		{
			ScriptModel model = SingletonClass<ScriptModelManager>.Instance[ScriptModelName];
			if (model != null)
			{
				model.TaskModel = new TaskFeScript();
			}
		}

		public static class FeScript
		{
			/// <summary>
			/// A read image and how many image managers hold it.
			/// </summary>
			private class ImageEntry
			{
				public AtxImage image;
				public int count;
			}

			private static readonly Dictionary<string, ImageEntry> images = new Dictionary<string, ImageEntry>();
			private static readonly Stack<CsButtonPlane> reserveButtons = new Stack<CsButtonPlane>();

			/// <summary>
			/// Loads the screen script fes/name and runs it as a task that ModuleManager updates
			/// from the next frame; init goes into its local ints 0..n-1. The caller initializes
			/// and starts the player. Null, with the faults logged, when it cannot be loaded.
			/// </summary>
			public static ScriptTask LoadScript(string name, int[] init)
			{
				ScriptModel model = SingletonClass<ScriptModelManager>.Instance[ScriptModelName];
				if (model == null || string.IsNullOrEmpty(name))
				{
					return null;
				}
				ScriptTask task = model.Load(name, true);
				if (task == null)
				{
					foreach (string error in model.Errors)
					{
						Debug.LogError(error);
					}
					return null;
				}
				var feTask = task as TaskFeScript;
				if (init != null && feTask != null)
				{
					feTask.fesPlayer.SetInitializeVariable(init);
				}
				return task;
			}

			/// <summary>
			/// The image of the IMAGE folder (base.atx or base.png), read once and shared until
			/// every holder has released it; null when it is not found.
			/// </summary>
			public static AtxImage LoadImage(string filename)
			{
				ImageEntry entry;
				if (images.TryGetValue(filename, out entry))
				{
					entry.count++;
					return entry.image;
				}
				AtxImage image = SingletonClass<FileManager>.Instance.ReadAtxImage("IMAGE", filename, false);
				if (image == null)
				{
					return null;
				}
				images.Add(filename, new ImageEntry { image = image, count = 1 });
				return image;
			}

			/// <summary>
			/// Drops one hold on the image; the last one frees its textures.
			/// </summary>
			public static void ReleaseImage(string filename)
			{
				ImageEntry entry;
				if (images.TryGetValue(filename, out entry) && --entry.count <= 0)
				{
					entry.image.Dispose();
					images.Remove(filename);
				}
			}

			/// <summary>
			/// A button plane from the pool (a new one when it is empty), shown with its collider on.
			/// </summary>
			public static CsButtonPlane BorrowReserveButton()
			{
				CsButtonPlane plane = reserveButtons.Count > 0 ? reserveButtons.Pop() : new CsButtonPlane();
				plane.BaseGameObject.SetActive(true);
				plane.GetCollider().enabled = true;
				return plane;
			}

			/// <summary>
			/// Puts a button plane back in the pool, hidden with its collider off until it is borrowed
			/// again.
			/// </summary>
			public static void ReturnReserveButton(CsButtonPlane plane)
			{
				if (plane == null || reserveButtons.Contains(plane))
				{
					return;
				}
				plane.GetCollider().enabled = false;
				plane.BaseGameObject.SetActive(false);
				reserveButtons.Push(plane);
			}
		}
	}
}

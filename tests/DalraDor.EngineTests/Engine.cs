using System;
using System.IO;
using UnityEngine;
using Xunit;

// One engine for the whole test process, as the player loop is one static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalraDor.EngineTests
{
	/// <summary>
	/// The engine as the host example builds it, started once per test process on a copy of the
	/// game folder (saves go to the copy's persistent folder), with the host's input steps.
	/// </summary>
	internal static class Engine
	{
		public static string GameFolder { get; private set; }

		/// <summary>
		/// Builds the scene (camera, system resources, engine root, input manager) and runs its
		/// first frame; a later call ends a scene an earlier test left running.
		/// </summary>
		public static void Start()
		{
			if (GameFolder != null)
			{
				var player = global::DalraDor.Module.ModuleDalraDor2.DalraDor2.cs2Player;
				if (player != null)
				{
					player.Quit();
					player.Dispose();
					Frames(1);
				}
				return;
			}
			var repo = new DirectoryInfo(AppContext.BaseDirectory);
			while (!System.IO.File.Exists(Path.Combine(repo.FullName, "DalraDor.sln")))
			{
				repo = repo.Parent;
			}
			GameFolder = Path.Combine(Path.GetTempPath(), "dalrador-engine-" + Guid.NewGuid().ToString("N"));
			CopyFolder(Path.Combine(repo.FullName, "game", "DalraDor"), Path.Combine(GameFolder, "DalraDor"));
			Application.dataPath = Path.Combine(GameFolder, "Game_Data");
			Application.persistentDataPath = Path.Combine(GameFolder, "persistent");
			Directory.CreateDirectory(Application.persistentDataPath);
			Screen.SetResolution(1280, 720, false);

			GameObject camera = new GameObject("Main Camera");
			Camera mainCamera = camera.AddComponent<Camera>();
			mainCamera.orthographic = true;
			mainCamera.farClipPlane = 20000f;
			camera.transform.position = new Vector3(-2000f, -4000f, -1000f);
			camera.AddComponent<AspectCamera>();
			new GameObject("System").AddComponent<SystemResource>();
			new GameObject("DalraDor").AddComponent<DalraDor>();
			new GameObject("Cs2InputManager").AddComponent<Cs2InputManager>();
			Frames(1);
		}

		internal static void CopyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
			{
				System.IO.File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
			}
			foreach (string folder in Directory.GetDirectories(from))
			{
				CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
			}
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				UnityEngine.Player.RunFrame();
			}
		}

		/// <summary>
		/// A button down for one frame, then up for one, at a point in Unity screen coordinates
		/// (origin at the bottom left).
		/// </summary>
		public static void Click(float x, float y, KeyCode button = KeyCode.Mouse0)
		{
			Input.mousePosition = new Vector3(x, y, 0);
			Key(button);
		}

		public static void Key(KeyCode key)
		{
			Input.SetKey(key, true);
			Frames(1);
			Input.SetKey(key, false);
			Frames(1);
		}

		/// <summary>
		/// What Debug.Log writes while action runs.
		/// </summary>
		public static string Log(Action action)
		{
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return log.ToString();
		}
	}
}

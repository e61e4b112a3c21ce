// Host example: plays the part of the Unity player for the engine. It sets the paths and the
// screen, builds the scene a Unity scene would hold, then reads commands from standard input,
// one a line, running a frame between lines. Mouse coordinates are Unity screen coordinates
// (origin at the bottom left).
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		private static readonly Assembly Engine = typeof(DalraDor.SingletonClass<>).Assembly;

		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: player <game folder> [TestHappiness2|TestFes|LP02MiniGameTest|TestObject|CsScrollViewTest]");
				return 2;
			}
			string game = Path.GetFullPath(args[0]);
			string boot = args.Length > 1 ? args[1] : "TestHappiness2";

			Application.dataPath = Path.Combine(game, "Game_Data");
			Application.persistentDataPath = Path.Combine(game, "persistent");
			Directory.CreateDirectory(Application.persistentDataPath);
			Screen.SetResolution(1280, 720, false);

			BuildScene(boot);

			string line;
			while (!UnityEngine.Player.IsQuitting && (line = Console.ReadLine()) != null)
			{
				if (!Run(line.Trim()))
				{
					break;
				}
			}
			if (!UnityEngine.Player.IsQuitting)
			{
				Application.Quit();
			}
			return 0;
		}

		/// <summary>
		/// The objects of the scene: the camera, the system resources, the engine root, then the
		/// boot component. A type that is not in the engine's build yet is left out.
		/// </summary>
		private static void BuildScene(string boot)
		{
			// The camera looks at the 2D layer sets, which the engine places at (-2000, -4000).
			GameObject camera = new GameObject("Main Camera");
			Camera mainCamera = camera.AddComponent<Camera>();
			mainCamera.orthographic = true;
			mainCamera.farClipPlane = 20000f;
			camera.transform.position = new Vector3(-2000f, -4000f, -1000f);
			AddEngineComponent(camera, "DalraDor.AspectCamera");
			AddEngineComponent(new GameObject("System"), "DalraDor.SystemResource");
			GameObject engine = new GameObject("DalraDor");
			// The root's scene references are set before it wakes, as a Unity scene holds them.
			engine.SetActive(false);
			AddEngineComponent(engine, "DalraDor.DalraDor");
			GameObject canvas = ScenePanels.Build(engine);
			engine.SetActive(true);
			// The engine sets the resolution as it wakes (GraphicConfig's window size).
			ScenePanels.FitScreen(canvas);
			AddEngineComponent(new GameObject("Cs2InputManager"), "DalraDor.Cs2InputManager");

			GameObject bootObject = new GameObject(boot);
			if (boot == "CsScrollViewTest")
			{
				// On an overlay canvas, its rows from (640, 590) down, clear of the scene list.
				bootObject.AddComponent<RectTransform>().position = new Vector3(540, 600, 0);
				GameObject viewport = new GameObject("Viewport");
				viewport.transform.SetParent(bootObject.transform, false);
				GameObject content = new GameObject("Content");
				content.AddComponent<RectTransform>();
				content.transform.SetParent(viewport.transform, false);
			}
			AddEngineComponent(bootObject, boot == "TestObject" ? "DalraDor.TestObject" : boot);
		}

		private static void AddEngineComponent(GameObject gameObject, string typeName)
		{
			Type type = Engine.GetType(typeName);
			if (type == null)
			{
				Console.Error.WriteLine("player: " + typeName + " is not in the engine's build");
				return;
			}
			gameObject.AddComponent(type);
		}

		/// <summary>Runs one command; false ends the input.</summary>
		private static bool Run(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				UnityEngine.Player.RunFrame();
				return true;
			}
			switch (words[0])
			{
				case "frames":
					for (int i = int.Parse(words[1]); i > 0 && !UnityEngine.Player.IsQuitting; i--)
					{
						UnityEngine.Player.RunFrame();
					}
					return true;
				case "move":
					Input.mousePosition = Position(words);
					break;
				case "click":
				case "rclick":
					KeyCode button = words[0] == "click" ? KeyCode.Mouse0 : KeyCode.Mouse1;
					Input.mousePosition = Position(words);
					Input.SetKey(button, true);
					if (button == KeyCode.Mouse0)
					{
						ClickButton(Input.mousePosition);
					}
					UnityEngine.Player.RunFrame();
					Input.SetKey(button, false);
					break;
				case "type":
					TypeText(words[1], line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim());
					break;
				case "key":
					KeyCode key = Key(words[1]);
					Input.SetKey(key, true);
					UnityEngine.Player.RunFrame();
					Input.SetKey(key, false);
					break;
				case "hold":
					Input.SetKey(Key(words[1]), true);
					break;
				case "release":
					Input.SetKey(Key(words[1]), false);
					break;
				case "wheel":
					Input.mouseScrollDelta = new Vector2(0, float.Parse(words[1]));
					UnityEngine.Player.RunFrame();
					Input.mouseScrollDelta = Vector2.zero;
					return true;
				case "dump":
					Dump();
					return true;
				case "quit":
					return false;
				default:
					Console.Error.WriteLine("player: unknown command " + words[0]);
					return true;
			}
			UnityEngine.Player.RunFrame();
			return true;
		}

		/// <summary>
		/// As the event system does for an overlay canvas: the topmost active, interactable uGUI
		/// button whose screen rectangle holds the point is clicked, topmost by the hierarchy (a
		/// later sibling draws over an earlier one, a child over its parent).
		/// </summary>
		private static void ClickButton(Vector3 point)
		{
			UnityEngine.UI.Button hit = null;
			foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
			{
				if (transform.parent == null)
				{
					hit = TopButton(transform, point, hit);
				}
			}
			if (hit != null)
			{
				hit.onClick.Invoke();
			}
		}

		/// <summary>The last button holding the point in the tree's drawing order, else hit.</summary>
		private static UnityEngine.UI.Button TopButton(Transform transform, Vector3 point, UnityEngine.UI.Button hit)
		{
			if (!transform.gameObject.activeSelf)
			{
				return hit;
			}
			UnityEngine.UI.Button button = transform.GetComponent<UnityEngine.UI.Button>();
			RectTransform rect = transform as RectTransform;
			if (button != null && rect != null && button.interactable)
			{
				Vector3 centre = rect.position;
				Vector2 size = new Vector2(rect.sizeDelta.x * rect.lossyScale.x, rect.sizeDelta.y * rect.lossyScale.y);
				if (Mathf.Abs(point.x - centre.x) <= size.x / 2 && Mathf.Abs(point.y - centre.y) <= size.y / 2)
				{
					hit = button;
				}
			}
			for (int i = 0; i < transform.childCount; i++)
			{
				hit = TopButton(transform.GetChild(i), point, hit);
			}
			return hit;
		}

		/// <summary>
		/// Puts text into the active uGUI input field of that name, as typing and leaving it would.
		/// </summary>
		private static void TypeText(string name, string text)
		{
			foreach (UnityEngine.UI.InputField field in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>())
			{
				if (field.gameObject.name == name && field.gameObject.activeInHierarchy)
				{
					field.text = text;
					field.onEndEdit.Invoke(text);
					return;
				}
			}
			Console.Error.WriteLine("player: no input field " + name);
		}

		private static Vector3 Position(string[] words)
		{
			return new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
		}

		private static KeyCode Key(string name)
		{
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}

		/// <summary>The active objects as a tree.</summary>
		private static void Dump()
		{
			StringBuilder text = new StringBuilder();
			foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
			{
				if (transform.parent == null)
				{
					Dump(transform, 0, text);
				}
			}
			Console.Write(text.ToString());
		}

		private static void Dump(Transform transform, int depth, StringBuilder text)
		{
			GameObject gameObject = transform.gameObject;
			if (!gameObject.activeSelf)
			{
				return;
			}
			Vector3 p = transform.position;
			text.Append(' ', depth * 2).Append(gameObject.name).Append(" (").Append(p.x).Append(", ").Append(p.y).Append(", ").Append(p.z).Append(')');
			UnityEngine.UI.Text label = gameObject.GetComponent<UnityEngine.UI.Text>();
			if (label != null && !string.IsNullOrEmpty(label.text))
			{
				text.Append(" text=\"").Append(label.text).Append('"');
			}
			TMPro.TextMeshPro textMesh = gameObject.GetComponent<TMPro.TextMeshPro>();
			if (textMesh != null && !string.IsNullOrEmpty(textMesh.text))
			{
				text.Append(" text=\"").Append(textMesh.text).Append('"');
			}
			MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
			if (renderer != null && renderer.material != null && renderer.material.mainTexture != null)
			{
				text.Append(" texture=").Append(renderer.material.mainTexture.name);
			}
			UnityEngine.Video.VideoPlayer video = gameObject.GetComponent<UnityEngine.Video.VideoPlayer>();
			if (video != null)
			{
				text.Append(" video=").Append(video.url).Append(video.isPlaying ? " (playing)" : "");
			}
			AudioSource source = gameObject.GetComponent<AudioSource>();
			if (source != null && source.isPlaying && source.clip != null)
			{
				text.Append(" sound=").Append(source.clip.name);
			}
			text.Append('\n');
			for (int i = 0; i < transform.childCount; i++)
			{
				Dump(transform.GetChild(i), depth + 1, text);
			}
		}
	}
}

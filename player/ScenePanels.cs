// Host example, continued: the objects a Unity scene holds beside the engine root (the develop
// panels) and the prefabs a job instantiates (the add-on dialog). Unity builds them from scene
// and prefab assets; here they are made with just the children the engine looks up.
// Positions are those of an overlay canvas: a canvas's centre stands at the screen's centre, so
// a UI object's world position is its place in screen pixels (origin at the bottom left), as the
// host's click looks for buttons.
using DalraDor;
using DalraDor.AddOn;
using DalraDor.UnityUI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class ScenePanels
	{
		/// <summary>
		/// Builds the scene's panels and registers the prefabs; engine is the root object, still
		/// inactive, whose references are set here. Returns the panels' canvas, which the host
		/// fits to the screen again once the engine has set the resolution.
		/// </summary>
		public static GameObject Build(GameObject engine)
		{
			GameObject canvas = Canvas("Canvas");
			DalraDor.DalraDor root = engine.GetComponent<DalraDor.DalraDor>();
			root.SceneSelectObject = BuildSceneList(canvas.transform).gameObject;
			root.VisualStatusViewObject = BuildInspector(canvas.transform).gameObject;
			Resources.Register("AddOn/TweetDialog", BuildTweetDialog());
			return canvas;
		}

		/// <summary>
		/// The scene list: a 160x400 scroll view whose Content, at the view's top left corner,
		/// gets a row for each label. It starts shown: its first Update sets up the S and R keys.
		/// </summary>
		public static SceneSelectView BuildSceneList(Transform canvas)
		{
			GameObject panel = Rect("SceneSelect", canvas, 0, 0, 160, 400);
			GameObject viewport = Rect("Viewport", panel.transform, 0, 0, 160, 400);
			Rect("Content", viewport.transform, -80, 200, 160, 0);
			return panel.AddComponent<SceneSelectView>();
		}

		/// <summary>
		/// The visual-status inspector, hidden until the "Inspector" button beside it shows it
		/// (ToggleView: each show, which saves the statuses, is matched by a hide, which puts them
		/// back). The view places its top left corner; its children stand right of and below it:
		/// the target buttons, the bank buttons, the header and file name, the four vectors
		/// (anchor, position, scale, rotate; fields named "PositionX" and so on, one word as the
		/// host's type command takes) and the colour, tone and display lines.
		/// </summary>
		public static VisualStatusView BuildInspector(Transform canvas)
		{
			GameObject panel = Rect("VisualStatusView", canvas, 0, 0, 420, 300);
			panel.SetActive(false);
			VisualStatusView view = panel.AddComponent<VisualStatusView>();
			Transform t = panel.transform;

			string[] targets = { "BG", "CG", "EG", "FG", "PL", "Cam" };
			for (int i = 0; i < targets.Length; i++)
			{
				int target = i;
				Button(targets[i], t, 35 + 55 * i, -15, 50, 24).onClick.AddListener(() => view.SetTarget(target));
			}
			for (int i = 0; i < 10; i++)
			{
				int bank = i;
				Button("Bank " + i, t, 20 + 35 * i, -45, 30, 24).onClick.AddListener(() => view.SetBank(bank));
			}
			view.ViewText = Label("ViewText", t, 60, -75, 100, 24);
			view.ViewFile = Label("ViewFile", t, 250, -75, 260, 24);

			string[] vectors = { "Anchor", "Position", "Scale", "Rotate" };
			string[] axes = { "X", "Y", "Z" };
			view.children = new InputVector[vectors.Length];
			for (int i = 0; i < vectors.Length; i++)
			{
				GameObject row = Rect(vectors[i], t, 210, -105 - 30 * i, 400, 24);
				Label(vectors[i] + " Label", row.transform, -150, 0, 80, 24).text = vectors[i];
				InputVector vector = row.AddComponent<InputVector>();
				vector.InputID = i;
				for (int k = 0; k < axes.Length; k++)
				{
					GameObject field = Rect(vectors[i] + axes[k], row.transform, -50 + 90 * k, 0, 80, 24);
					vector.Inputs[k] = field.AddComponent<InputField>();
				}
				view.children[i] = vector;
			}
			view.ViewColor = Label("ViewColor", t, 210, -225, 400, 24);
			view.ViewTone = Label("ViewTone", t, 210, -250, 400, 24);
			view.ViewDisplay = Label("ViewDisplay", t, 210, -275, 400, 24);

			Button("Inspector", canvas, 590, 345, 100, 30).onClick.AddListener(view.ToggleView);
			return view;
		}

		/// <summary>
		/// The add-on prefab "AddOn/TweetDialog": a canvas of its own (hidden, as the dialog
		/// shows itself) with the TweetDialog, the edit dialog (Tweet, Cancel, ImageCapture,
		/// Message, Remain), the PIN entry (EditPin, OK, Cancel) and the error box (ErrorText,
		/// OK); the buttons and the message field are bound to the dialog's handlers.
		/// </summary>
		public static GameObject BuildTweetDialog()
		{
			GameObject prefab = Canvas("TweetDialog");
			prefab.SetActive(false);
			prefab.AddComponent<CanvasScaler>();
			TweetDialog dialog = prefab.AddComponent<TweetDialog>();
			Transform t = prefab.transform;

			Transform edit = Rect("EditDialog", t, 0, 0, 800, 560).transform;
			Rect("ImageCapture", edit, 0, 90, 640, 360).AddComponent<Image>();
			Rect("Message", edit, 0, -140, 640, 60).AddComponent<InputField>().onEndEdit.AddListener(text => dialog.ValueChangeCheck());
			Label("Remain", edit, -220, -230, 200, 40);
			Button("Tweet", edit, 100, -230, 160, 40).onClick.AddListener(dialog.OnTweet);
			Button("Cancel", edit, 280, -230, 160, 40).onClick.AddListener(dialog.OnCancel);

			Transform pin = Rect("InputPin", t, 0, 0, 480, 200).transform;
			Rect("EditPin", pin, 0, 40, 300, 40).AddComponent<InputField>();
			Button("OK", pin, -90, -50, 160, 40).onClick.AddListener(dialog.OnPinOk);
			Button("Cancel", pin, 90, -50, 160, 40).onClick.AddListener(dialog.OnPinCancel);

			Transform error = Rect("ErrorMessage", t, 0, 0, 480, 240).transform;
			Label("ErrorText", error, 0, 40, 440, 120);
			Button("OK", error, 0, -80, 160, 40).onClick.AddListener(dialog.OnErrorOK);
			return prefab;
		}

		/// <summary>An overlay canvas: the size of the screen, its centre at the screen's.</summary>
		private static GameObject Canvas(string name)
		{
			GameObject canvas = new GameObject(name);
			canvas.AddComponent<RectTransform>();
			FitScreen(canvas);
			return canvas;
		}

		/// <summary>
		/// Sizes an overlay canvas to the screen, its centre at the screen's, as a screen-space
		/// canvas follows the screen.
		/// </summary>
		public static void FitScreen(GameObject canvas)
		{
			RectTransform rect = canvas.GetComponent<RectTransform>();
			rect.sizeDelta = new Vector2(Screen.width, Screen.height);
			rect.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		}

		/// <summary>A UI object at (x, y) from its parent's pivot, of that size.</summary>
		private static GameObject Rect(string name, Transform parent, float x, float y, float width, float height)
		{
			GameObject gameObject = new GameObject(name);
			RectTransform rect = gameObject.AddComponent<RectTransform>();
			rect.SetParent(parent, false);
			rect.localPosition = new Vector3(x, y, 0);
			rect.sizeDelta = new Vector2(width, height);
			return gameObject;
		}

		private static Button Button(string name, Transform parent, float x, float y, float width, float height)
		{
			GameObject button = Rect(name, parent, x, y, width, height);
			Label(name + " Text", button.transform, 0, 0, width, height).text = name;
			return button.AddComponent<Button>();
		}

		private static Text Label(string name, Transform parent, float x, float y, float width, float height)
		{
			return Rect(name, parent, x, y, width, height).AddComponent<Text>();
		}
	}
}

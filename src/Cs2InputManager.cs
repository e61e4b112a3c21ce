/*
 * Turns raw keyboard, mouse-button and wheel input from one UserInterface-layer LayerInputWrapper
 * into per-frame logical keys that other code polls through IsAction and IsPush. Start builds one
 * KeyState per KEY value, binds key codes to each, and registers the keys with the layer. Each
 * Update resets the layer, lets every KeyState advance its press state, then runs the cursor
 * auto-hide timer. A screen-sized collider, the scene button, lets the class tell whether a mouse
 * press began on the background. Enable(false) makes the key and touch queries return false and
 * GetMousePos return zero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DalraDor
{
	public class Cs2InputManager : SingletonMonoBehaviour<Cs2InputManager>
	{
		public enum KEY
		{
			DECIDE,
			CANCEL,
			SKIPFORCE,
			SCROLLUP,
			SCROLLDOWN,
			PAUSE,
			COPY,
		}

		/// <summary>
		/// Tracks one logical key bound to any number of key codes. isPush is true from the frame a
		/// bound input goes down until it is released, and CheckInput recomputes isAction on every
		/// frame.
		/// </summary>
		private class KeyState
		{
			public List<KeyCode> keyCords = new List<KeyCode>();
			public bool isPush;
			public bool isAction;
			/// <summary>
			/// When true, isAction is reported on every frame the key is held instead of once on
			/// release.
			/// </summary>
			public bool modeHold;
			public LayerInputWrapper layerInput;
			private Cs2InputManager inputManager;
			public string keyName;

			public KeyState(string keyname, LayerInputWrapper input, Cs2InputManager manager)
			{
				keyName = keyname;
				layerInput = input;
				Reset();
				modeHold = false;
				inputManager = manager;
			}

			public void Reset()
			{
				isPush = false;
				isAction = false;
			}

			public void AddKeyCode(KeyCode keyCode)
			{
				keyCords.Add(keyCode);
			}

			/// <summary>
			/// Fires on release. For a key bound to Return, the press frame sets isPush and leaves
			/// isAction false. The frame Return goes up clears isPush, sets isAction for that one
			/// frame and marks the layer input as done. While isPush is false only the down test
			/// runs, and while it is true only the release test runs, so one call never both starts
			/// and ends a press.
			/// </summary>
			public void CheckInput()
			{
				isAction = false;

				if (!isPush)
				{
					foreach (KeyCode code in keyCords)
					{
						bool b;
						if (code == KeyCode.Mouse0)
						{
							// Mouse0 goes through the manager's IsTouchDown, so the manager also
							// records in isPushScene whether this press started on the scene
							// button.
							b = inputManager.IsTouchDown();
						}
						else
						{
							b = layerInput[code].Down();
						}

						if (b)
						{
							isPush = true;
							break;
						}

						// Wheel movement counts as pressing PageUp or PageDown: a positive y delta
						// presses the PageUp-bound key and a negative one the PageDown-bound key.
						if (code == KeyCode.PageUp)
						{
							if (layerInput.MouseScrollDelta.y > 0.0f)
							{
								isPush = true;
								break;
							}
						}
						else if (code == KeyCode.PageDown)
						{
							if (layerInput.MouseScrollDelta.y < 0.0f)
							{
								isPush = true;
								break;
							}
						}
					}
				}
				else
				{
					foreach (KeyCode code in keyCords)
					{
						// Mouse0 is checked with IsTouchUp; the press ends on the frame the touch
						// is released, and otherwise skips to the next bound key.
						if (code == KeyCode.Mouse0)
						{
							if (!layerInput.IsTouchUp())
							{
								continue;
							}

							isPush = false;
							if (!modeHold)
							{
								isAction = true;
								layerInput.SetDone();
							}
							break;
						}

						if (layerInput[code].Up()) 
						{
							isPush = false;
							if (!modeHold)
							{
								isAction = true;
							}
							layerInput.SetDone();
							break;
						}

						// A wheel press ends on the first frame the delta no longer points its
						// way. One notch up with the delta back to zero next frame gives isPush on
						// that frame and isAction on the next. This release sets isAction even in
						// hold mode.
						if (code == KeyCode.PageUp)
						{
							if (layerInput.MouseScrollDelta.y <= 0.0f)
							{
								isPush = false;
								isAction = true;
								layerInput.SetDone();
								break;
							}
						}
						else if (code == KeyCode.PageDown)
						{
							if (layerInput.MouseScrollDelta.y >= 0.0f)
							{
								isPush = false;
								isAction = true;
								layerInput.SetDone();
								break;
							}
						}
					}
				}

				// Hold-mode keys report an action on the press frame and on every following frame
				// until release; the release frame itself reports none.
				if (modeHold && isPush)
				{
					isAction = true;
				}
			}
		}

		/// <summary>
		/// Start fills this with an entry for every KEY value, so the ContainsKey checks only fail
		/// before Start has run.
		/// </summary>
		private Dictionary<KEY, KeyState> keyStates = new Dictionary<KEY, KeyState>();

		public LayerInputWrapper layerInput { get; private set; }

		private bool isEnable = true;

		private bool enableHideCursor = true;

		private GameObject SceneButton;

		private bool isEnableSceneButton;

		private Vector2 cursorPos;

		/// <summary>
		/// Seconds the cursor has stayed at cursorPos with no touch down or up; reaching 3 hides
		/// the cursor.
		/// </summary>
		private float noMoveCursorTime;

		/// <summary>
		/// Set by IsTouchDown to whether the current press started over the scene button.
		/// </summary>
		private bool isPushScene;

		private void Start()
		{
			layerInput = new LayerInputWrapper(InputLayerType.UserInterface, InputPriority.Cs2InputMain);
			foreach(KEY key in System.Enum.GetValues(typeof(KEY)))
			{
				KeyState state = new KeyState(System.Enum.GetName(typeof(KEY), key), layerInput, this);
				keyStates.Add(key, state);
			}

			// Decideキーの登録
			keyStates[KEY.DECIDE].AddKeyCode(KeyCode.Mouse0);
			keyStates[KEY.DECIDE].AddKeyCode(KeyCode.Return);
			keyStates[KEY.DECIDE].AddKeyCode(KeyCode.KeypadEnter);
			keyStates[KEY.DECIDE].AddKeyCode(KeyCode.Space);

			// Cancelキーの登録
			keyStates[KEY.CANCEL].AddKeyCode(KeyCode.Mouse1);
			keyStates[KEY.CANCEL].AddKeyCode(KeyCode.Escape);

			// Skipキーの登録
			keyStates[KEY.SKIPFORCE].AddKeyCode(KeyCode.LeftControl);
			keyStates[KEY.SKIPFORCE].AddKeyCode(KeyCode.RightControl);
			// Ctrl uses hold mode, so skipping continues for as long as either Control key is
			// held.
			keyStates[KEY.SKIPFORCE].modeHold = true;

			// Scrollキーの登録
			keyStates[KEY.SCROLLUP].AddKeyCode(KeyCode.PageUp);
			keyStates[KEY.SCROLLDOWN].AddKeyCode(KeyCode.PageDown);

			// Pauseキーの登録
			keyStates[KEY.PAUSE].AddKeyCode(KeyCode.Q);

			// Copyキーの登録
			keyStates[KEY.COPY].AddKeyCode(KeyCode.C);

			// レイヤーにキー登録
			layerInput.AddKey(KeyCode.Return);
			layerInput.AddKey(KeyCode.KeypadEnter);
			layerInput.AddKey(KeyCode.Escape);
			layerInput.AddKey(KeyCode.Space);
			layerInput.AddKey(KeyCode.LeftControl);
			layerInput.AddKey(KeyCode.RightControl);
			layerInput.AddKey(KeyCode.PageUp);
			layerInput.AddKey(KeyCode.PageDown);
			layerInput.AddKey(KeyCode.Q);
			layerInput.AddKey(KeyCode.C);

			// The button is created after the bindings and then switched to the stored
			// isEnableSceneButton value, which EnableSceneButton may have set before Start ran.
			CreateSceneButton();
			EnableSceneButton(isEnableSceneButton);

			// Seeds the auto-hide position so the first Update does not count as a cursor move.
			cursorPos = GetMousePos();
		}

		private void Update()
		{
			// キー入力を毎回リセット
			layerInput.Reset();

			// キー入力の確認
			foreach(KeyState state in keyStates.Values) {
				state.CheckInput();
			}

			// With hiding disabled or the window unfocused, the cursor is forced visible; with
			// focus but the config option off, visibility is left as it is. Example at 60 fps:
			// about 180 frames without movement or touch hide the cursor, and the first move or
			// touch after that shows it again and restarts the timer.
			if (enableHideCursor)
			{
				if (SystemData.Instance.IsFocus)
				{
					if (Config.ConfigData.Instance.Effect.CursorAutoHide)
					{
						if (Cursor.visible == true)
						{
							if (cursorPos == GetMousePos() && !layerInput.IsTouchDown() && !layerInput.IsTouchUp())
							{
								noMoveCursorTime += Time.deltaTime;
								if (noMoveCursorTime >= 3.0f)
								{
									noMoveCursorTime = 0.0f;
									Cursor.visible = false;
								}
							}
							else
							{
								cursorPos = GetMousePos();
								noMoveCursorTime = 0.0f;
							}
						}
						else
						{
							if (cursorPos != GetMousePos() || layerInput.IsTouchDown() || layerInput.IsTouchUp())
							{
								noMoveCursorTime = 0.0f;
								cursorPos = GetMousePos();
								Cursor.visible = true;
							}
						}
					}
				}
				else
				{
					if (!Cursor.visible)
					{
						Cursor.visible = true;
					}
				}
			}
			else
			{
				if (!Cursor.visible)
				{
					Cursor.visible = true;
				}
			}
		}

		/// <summary>
		/// Returns false while disabled or before Start has registered the key; otherwise returns
		/// the value CheckInput computed this frame.
		/// </summary>
		public bool IsAction(KEY key)
		{
			if(!isEnable) { return false; }

			if (!keyStates.ContainsKey(key)) { return false; }

			return keyStates[key].isAction;
		}

		public bool IsPush(KEY key)
		{
			if (!isEnable) { return false; }

			if (!keyStates.ContainsKey(key)) { return false; }

			return keyStates[key].isPush;
		}

		/// <summary>
		/// SKIPFORCE is in hold mode, so this is true on every frame either Control key is held.
		/// </summary>
		public bool IsSkip()
		{
			if(!isEnable) { return false; }
			return IsAction(KEY.SKIPFORCE);
		}

		// シーンボタンを生成
		private void CreateSceneButton()
		{
			// The object sits at minus half the screen resolution from the default 2D layer set,
			// and the box center is at plus half in local space. The collider therefore covers one
			// screen-sized area centered on the layer set's position, and its z is
			// CalcPriority(4000), which is 6000.
			GameObject obj = new GameObject("SceneButton");
			BoxCollider box = obj.AddComponent<BoxCollider>();

			Visual2DLayerSet layerSet = LayerSetManager.Instance.DefaultVisual2DLayerSet;
			Vector3 pos = (Vector3)SystemData.Instance.ScreenResolution;
			pos.x = -(pos.x / 2);
			pos.y = -(pos.y / 2);
			pos.z = CalcPriority(4000);
			pos += layerSet.transform.position;
			obj.transform.position = pos;

			box.size = SystemData.Instance.ScreenResolution;
			box.center = SystemData.Instance.ScreenResolution / 2;

			SceneButton = obj;
			SceneButton.SetActive(isEnableSceneButton);
		}

		/// <summary>
		/// Maps a priority to z as 10000 minus the priority, so 4000 gives 6000 and a higher
		/// priority gives a smaller z.
		/// </summary>
		private float CalcPriority(float pri)
		{
			return 10000.0f - pri;
		}

		/// <summary>
		/// Reports any touch down and, as a side effect, records in isPushScene whether it started
		/// over the scene button.
		/// </summary>
		private bool IsTouchDown()
		{
			if (!isEnable) { return false; }

			// タッチ中かを判定
			if (layerInput.IsTouchDown())
			{
				if (IsOnSceneButton())
				{
					isPushScene = true;
					return true;
				}
				else
				{
					isPushScene = false;
					return true;
				}
			}

			return false;
		}

		private bool IsTouchUp()
		{
			if (!isEnable) { return false; }

			// タッチ中かを判定
			if (layerInput.IsTouchUp())
			{
				if (IsOnSceneButton())
				{
					bool b = isPushScene;
					isPushScene = false;
					return b;
				}
				else
				{
					isPushScene = false;
					return true;
				}
			}

			return false;
		}

		// シーンボタン上にマウスがあるか判定
		public bool IsOnSceneButton()
		{
			if(!isEnable) { return false; }

			RaycastHit hit;
			// The game-space mouse position is converted to window pixels before the main camera
			// casts a ray. Only the closest collider hit counts, so another collider in front of
			// the button makes this false.
			Vector2 pos = GetMouseScreenPos();
			Ray ray = Camera.main.ScreenPointToRay(pos);
			if(Physics.Raycast(ray, out hit))
			{
				if(hit.collider.gameObject == SceneButton)
				{
					return (true);
				}
			}

			return false;
		}

		public Vector2 GetMousePos()
		{
			if (!isEnable) { return Vector2.zero; }

			// Falls back to zero when the layer has no mouse-move data.
			return layerInput.MouseMove?.NowPosition ?? Vector2.zero;
		}

		public Vector2 GetMouseScreenPos()
		{
			return SystemData.GetPositionWindowFromGame(GetMousePos());
		}	

		public void Enable(bool enable)
		{
			isEnable = enable;
		}

		public void EnableHideCursor(bool enable)
		{
			enableHideCursor = enable;
		}

		public bool IsEnableHideCursor()
		{
			return enableHideCursor;
		}

		/// <summary>
		/// The flag is stored even while the button does not exist yet, so CreateSceneButton can
		/// apply it later.
		/// </summary>
		public void EnableSceneButton(bool enable)
		{
			if(SceneButton != null)
			{
				SceneButton.SetActive(enable);
			}
			isEnableSceneButton = enable;
		}

		/// <summary>
		/// Changes only the button's z and expects Start to have created the button.
		/// </summary>
		public void ChangeSceneButtonPriority(float pri)
		{
			Vector3 pos = SceneButton.transform.position;
			pos.z = CalcPriority(pri);
			SceneButton.transform.position = pos;
		}
	}
}

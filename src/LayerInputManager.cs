/*
 * Each frame this singleton reads Unity key, mouse and touch input and hands a filtered copy to
 * the registered LayerInput objects. Update runs UpdateStatus before UpdateDrag, so drag events
 * see this frame's positions and states. UpdateStatus sorts layers by Type and then Priority,
 * advances every tracked KeyState, reads the pointer through GetMouseAndTouch, and then walks the
 * layers in order. Each key goes only to the first active layer that claims it, and touch and
 * hover status go only to the first layer whose area holds the point. When no finger has touched
 * this frame or the last, the left mouse button stands in for touch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

namespace DalraDor
{
	/// <summary>
	/// 入力処理優先度
	/// </summary>
	class InputPriority
	{
		/// <summary>
		/// VisualStatusExtension
		/// </summary>
		public const int VisualStatus = 10;
		/// <summary>
		/// VisualStatusのドラッグ制御
		/// </summary>
		public const int VisualStatusDrag = 11;
		/// <summary>
		/// SceneSelect
		/// </summary>
		public const int SceneSelect = 20;

		/// <summary>
		/// Cs2InputMain処理
		/// </summary>
		public const int Cs2InputMain = 5;
	}

	/// <summary>
	/// 入力状態管理クラス
	/// </summary>
	public class LayerInputManager : SingletonClass<LayerInputManager>
	{
		/// <summary>
		/// キー（左右クリック含む）各入力状態
		/// </summary>
		Dictionary<KeyCode, KeyState> UseStates = new Dictionary<KeyCode, KeyState>();
		/// <summary>
		/// レイヤー入力リスト
		/// </summary>
		List<LayerInput> LayerInputs = new List<LayerInput>();

		/// <summary>
		/// Raw Input.mousePosition in window coordinates; mousePosition holds the same point
		/// converted to game coordinates by AdjustmentPosition.
		/// </summary>
		Vector2 mouseOriginalPosition;
		Vector2 mousePosition;
		/// <summary>
		/// One shared instance that is moved every frame and handed as hover status to the first
		/// layer under the cursor.
		/// </summary>
		InputStatusMouseMove mouseMove = new InputStatusMouseMove();
		/// <summary>
		/// Where Mouse0 last went Down; a held left button uses it as the start point of its
		/// emulated touch move.
		/// </summary>
		Vector2 mouseStartPosition;
		InputState mouseState = new InputState();

		Vector2 touchOriginalPosition;
		Vector2 touchPosition;
		/// <summary>
		/// Two-frame history built the same way as key states, from whether any touch exists.
		/// </summary>
		InputState touchState;
		/// <summary>
		/// Rebuilt or advanced in GetMouseAndTouch, and null while nothing is pressed, so layers
		/// receive null when there is no move.
		/// </summary>
		InputStatusTouchMove touchMove;
		/// <summary>
		/// True when touchState is None, meaning the Mouse0 state is given to layers as touch.
		/// </summary>
		bool isMouseToTouch;

		/// <summary>
		/// 使用するキー入力状態
		/// </summary>
		public class KeyState
		{
			/// <summary>
			/// Current bit plus previous-frame bit, rewritten once per frame by UpdateKeyState.
			/// </summary>
			public InputState State;
			/// <summary>
			/// Starts at 1 because the entry is created by its first registration; AddKey adds one
			/// per further user and RemoveLayer subtracts one.
			/// </summary>
			public int UseCount = 1;
		}

		/// <summary>
		/// １項目からキー入力登録
		/// </summary>
		public void AddLayer(LayerInput layer)
		{
			// The layer's rect is combined with the full game rectangle through the And extension
			// before the layer is stored.
			Rect newRect = GetAllRect().And(layer.LayerRect);
			layer.LayerRect = newRect;

			LayerInputs.Add(layer);

			// A key used by several layers gets one shared KeyState whose UseCount rises with each
			// layer.
			foreach (var pair in layer.StatusKeys)
			{
				var key = pair.Key;

				AddKey(key);
			}
		}
        /// <summary>
        /// キー入力解除
        /// </summary>
		public void RemoveLayer(LayerInput layer)
		{
			LayerInputs.Remove(layer);

			foreach (var pair in layer.StatusKeys)
			{
				var key = pair.Key;

				KeyState usestate;
				if (UseStates.TryGetValue(key, out usestate))
				{
					// Mouse0 is kept even at zero users because GetMouseAndTouch and UpdateDrag
					// index UseStates[KeyCode.Mouse0] directly; removing it would make that
					// indexer throw.
					if (--usestate.UseCount == 0)
					{
						if (key != KeyCode.Mouse0)
						{
							UseStates.Remove(key);
						}
					}
				}
			}
		}
        /// <summary>
        /// キー入力登録
        /// </summary>
		public void AddKey(KeyCode keyCode)
		{
			KeyState usestate;
			if (UseStates.TryGetValue(keyCode, out usestate))
			{
				usestate.UseCount++;
			}
			else
			{
				UseStates[keyCode] = new KeyState();
			}
		}
        /// <summary>
        /// ゲーム矩形取得
        /// </summary>
		public Rect GetAllRect()
		{
			// The game rectangle starts at the origin and spans the configured resolution, not the
			// window size.
			Vector2 res = SingletonClass<SystemData>.Instance.ScreenResolution;
			return new Rect(0, 0, res.x, res.y);
		}

        /// <summary>
        /// レイヤーごとのマウス入力
        /// 現在はUnity標準の入力を使用
        /// </summary>
		public Vector2 GetMouseScrollDelta(LayerInput layer)
		{
			// The layer is ignored, so every layer gets Unity's scroll value with no area or
			// priority filtering.
			return Input.mouseScrollDelta;
		}

        /// <summary>
        /// 初期化処理
        /// </summary>
		protected override void _Initialize()
		{
			// Both mouse buttons are tracked without any layer; their count starts at 1, so a
			// layer that also registers one raises it to 2.
			UseStates[KeyCode.Mouse0] = new KeyState();
			UseStates[KeyCode.Mouse1] = new KeyState();
			mousePosition = Input.mousePosition;
			AdjustmentPosition();
			mouseMove._SetPositionFromManager(mousePosition);
		}

        /// <summary>
        /// 更新
        /// </summary>
		public void Update()
		{
			// Status must come first: UpdateDrag reads layer.Touch, layer.MouseRight and the
			// positions that UpdateStatus has just set.
			UpdateStatus();
			UpdateDrag();
		}
        /// <summary>
        /// ドラッグの更新
        /// </summary>
		private void UpdateDrag()
		{
			foreach (var layer in LayerInputs)
			{
				if (layer.DragEventInfos == null)
				{
					continue;
				}

				foreach (var dragInfo in layer.DragEventInfos)
				{
					//タッチIDならタッチ情報、それ以外ならとりあえずマウス右クリック
					var isTouch = dragInfo.ID == DragButtonID.Touch;

					// Only None and Move occur here, because StartEvent leaves the type at Move
					// after firing and EndEvent resets End to None before returning.
					var type = dragInfo.eventArgs.Type;
					switch (type)
					{
						case DragEventArgs.EventType.None:
							// A drag starts only on the Down edge of the layer's own status, so
							// the layer must have won that input in UpdateStatus by area and
							// priority.
							if ((isTouch ? layer.Touch : layer.MouseRight).Down())
							{
								var position = isTouch ? touchPosition : mousePosition;
								dragInfo.StartEvent(position);
							}
							break;
						case DragEventArgs.EventType.Move:
							bool isPress;
							if (isTouch)
							{
								// Once started, the drag follows the global button or touch state
								// rather than the layer's, so it continues outside the layer's
								// area and ends on the first frame with no press.
								isPress = UseStates[KeyCode.Mouse0].State.Now() || touchState.Now();
							}
							else
							{
								isPress = UseStates[KeyCode.Mouse1].State.Now();
							}
							if (isPress)
							{
								var position = isTouch ? touchPosition : mousePosition;
								dragInfo.MoveEvent(position);
							}
							else
							{
								dragInfo.EndEvent();
							}
							break;
						default:
							break;
					}
				}
			}
		}
        /// <summary>
        /// キー入力の毎フレームの状態を確認
        /// </summary>
		private void UpdateStatus()
		{
			//優先度でソート
			LayerInputs.Sort((a, b) =>
			{
				// Ascending order by Type, then Priority: with equal Type, a layer of priority 10
				// is processed before one of 20 and so claims shared keys first.
				if (a.Type == b.Type)
				{
					return a.Priority - b.Priority;
				}
				else
				{
					return a.Type - b.Type;
				}
			});

			// Every tracked key advances exactly once per frame before any layer reads it.
			foreach (var pair in UseStates)
			{
				UpdateKeyState(pair.Key, pair.Value);
			}

			//タッチと１項目をチェック
			GetMouseAndTouch();

			// UseFlags lists keys already given to a layer this frame, so it must start empty each
			// frame.
			UseFlags.Clear();

			// These flags let only the first qualifying layer in sorted order receive touch and
			// hover status.
			bool isTouch = true;
			bool isMouseMove = true;
			foreach (var layer in LayerInputs)
			{
				//削除待ちならステータスをリセットし次に
				if (layer.IsDispose)
				{
					ClearStatus(layer);
					continue;
				}

				foreach (var statusKeyPair in layer.StatusKeys)
				{
					var key = statusKeyPair.Key;

					// An inactive layer gets None but does not mark the key as used, so a later
					// layer can still take it.
					if (!layer.IsActive || UseFlags.ContainsKey(key))
					{
						statusKeyPair.Value._SetStateFromManager(InputState.None);
						continue;
					}

					// Mouse buttons also need IsMouseActive and the cursor inside the layer's
					// area; keyboard keys do not.
					if (IsMouseButton(key))
					{
						if (layer.IsMouseActive)
						{
							if (IsInMousePosition(layer))
							{
								UpdateStatusKey(statusKeyPair.Value, key);
							}
							else
							{
								statusKeyPair.Value._SetStateFromManager(InputState.None);
							}
						}
						else
						{
							statusKeyPair.Value._SetStateFromManager(InputState.None);
						}
					}
					else
					{
						UpdateStatusKey(statusKeyPair.Value, key);
					}
				}

				// Resetting before the checks below means a layer that does not win touch or hover
				// this frame ends up with None and null.
				ClearStatus(layer);

				if (layer.IsActive && layer.IsMouseActive)
				{
					if (isTouch && IsInTouchPosition(layer))
					{
						isTouch = false;
						// With mouse emulation the left button state stands in for touch.
						var state = isMouseToTouch ? UseStates[KeyCode.Mouse0].State : touchState;
						layer.InputStatusTouch._SetStateFromManager(state);
						if (state.Now())
						{
							layer._SetTouchMoveStatusFromManager(touchMove);
						}
						else
						{
							layer._SetTouchMoveStatusFromManager(null);
						}
					}
					if (isMouseMove && IsInMousePosition(layer))
					{
						isMouseMove = false;
						layer._SetHoverMoveStatusFromManager(mouseMove);
					}
				}
			}
		}

		/// <summary>
		/// マウスクリックかどうか
		/// </summary>
		private bool IsMouseButton(KeyCode keyCode)
		{
			// Mouse0 to Mouse6 form one contiguous range of KeyCode values.
			if (keyCode < KeyCode.Mouse0 || keyCode > KeyCode.Mouse6)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// マウス位置が入力の指定エリア以内か
		/// </summary>
		private bool IsInMousePosition(LayerInput layer)
		{
			// RectMode None never matches and AllRect always matches; any other mode tests
			// LayerRect against the game-space point.
			switch (layer.rectMode)
			{
				case LayerInput.RectMode.None:
					return false;
				case LayerInput.RectMode.AllRect:
					return true;
				default:
					break;
			}
			return layer.LayerRect.Contains(mousePosition);
		}
		/// <summary>
		/// タッチ位置が入力の指定エリア以内か
		/// </summary>
		private bool IsInTouchPosition(LayerInput layer)
		{
			switch (layer.rectMode)
			{
				case LayerInput.RectMode.None:
					return false;
				case LayerInput.RectMode.AllRect:
					return true;
				default:
					break;
			}
			return layer.LayerRect.Contains(touchPosition);
		}

		/// <summary>
		/// マウスとタッチの状態取得
		/// </summary>
		private void GetMouseAndTouch()
		{
			//タッチの取得
			var touch = new Touch();
			// Only the first touch is read; further fingers are ignored.
			bool isTouch = Input.touchCount > 0;
			if (isTouch)
			{
				touch = Input.GetTouch(0);
				touchOriginalPosition = touch.position;
			}
			else
			{
				touchOriginalPosition = new Vector2(-1000, -1000);
			}

			//マウスの取得
			var old = mousePosition;
			mouseOriginalPosition = Input.mousePosition;
			AdjustmentPosition();
			mouseMove._SetPositionFromManager(mousePosition);
			// This state has already been advanced by UpdateKeyState earlier in the same frame.
			var state = UseStates[KeyCode.Mouse0];
			if (state.State == InputState.Down)
			{
				mouseStartPosition = mousePosition;
			}

			// The previous Down bit moves one place left into the bit that Old() tests, and the
			// new bit is set from whether a touch exists.
			touchState = (InputState)((int)(touchState & InputState.Down) << 1) | (isTouch ? InputState.Down : InputState.None);
			// None means no touch this frame or the last, so the mouse is used as touch.
			if (touchState == InputState.None)
			{
				isMouseToTouch = true;
				touchPosition = mousePosition;
				switch (state.State)
				{
					case InputState.Down:
						touchMove = new InputStatusTouchMove(mousePosition);
						break;
					// For a held button the move starts at mouseStartPosition and is advanced
					// twice to set Old and Now: start (10,10), old (12,10) and now (15,10) give
					// DeltaPosition (3,0).
					case InputState.Press:
						touchMove = new InputStatusTouchMove(mouseStartPosition);
						touchMove._SetPositionFromManager(old);
						touchMove._SetPositionFromManager(mousePosition);
						break;
					default:
						touchMove = null;
						break;
				}
			}
			else
			{
				isMouseToTouch = false;
				// When the finger has just lifted, the default Touch is forced to Ended so that
				// touchMove becomes null.
				if (!isTouch) touch.phase = TouchPhase.Ended;
				switch (touch.phase)
				{
					case TouchPhase.Began:
						touchMove = new InputStatusTouchMove(touchPosition);
						break;
					case TouchPhase.Moved:
					case TouchPhase.Stationary:
						// A move can arrive without a prior Began, for example right after mouse
						// emulation, so the object is created on demand.
						if (touchMove == null) touchMove = new InputStatusTouchMove(touchPosition);
						touchMove._SetPositionFromManager(touchPosition);
						break;
					default:
						touchMove = null;
						break;
				}
			}
		}
        /// <summary>
        /// ウインドウサイズから変更されたマウス・タッチ位置をゲーム全体にあわせる
        /// </summary>
		private void AdjustmentPosition()
		{
			var pos = mouseOriginalPosition;
			// Mouse and touch go through the same window-to-game conversion, so layer rects can be
			// compared with either.
			pos = SystemData.GetPositionGameFromWindow(pos);
			mousePosition = pos;

			pos = touchOriginalPosition;
			pos = SystemData.GetPositionGameFromWindow(pos);
			touchPosition = pos;
		}
        /// <summary>
        /// キー状態を見て、入力状態を更新
        /// </summary>
		private void UpdateKeyState(KeyCode keyCode, KeyState keyState)
		{
			// Same shift as touchState: the previous press moves into the Old bit and the live
			// Input.GetKey result sets the current bit.
			keyState.State = (InputState)((int)(keyState.State & InputState.Down) << 1) | (Input.GetKey(keyCode) ? InputState.Down : InputState.None);
		}

        /// <summary>
        /// キー入力状態から入力状態を更新
        /// </summary>
		private void UpdateStatusKey(InputStatusKey inputStatusKey, KeyCode keyCode)
		{
			KeyState keyState;
			if (!UseStates.TryGetValue(keyCode, out keyState))
			{
				// An unregistered key leaves the status untouched and does not claim the key.
				return;
			}
			inputStatusKey._SetStateFromManager(keyState.State);
			// Marks the key as taken so later layers in sort order receive None for it.
			UseFlags[keyCode] = true;
		}
        /// <summary>
        /// ひとつのレイヤーの入力状態の初期化
        /// </summary>
		private void ClearStatus(LayerInput layer)
		{
			layer.InputStatusTouch._SetStateFromManager(InputState.None);
			layer._SetTouchMoveStatusFromManager(null);
			layer._SetHoverMoveStatusFromManager(null);
		}
		Dictionary<KeyCode, bool> UseFlags = new Dictionary<KeyCode, bool>();
	}
}

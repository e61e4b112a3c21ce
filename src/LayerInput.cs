using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// レイヤーごとの入力: the keys, touch, mouse move and drags that LayerInputManager hands to
	/// this layer. A new layer registers itself with the manager.
	/// </summary>
	public class LayerInput
	{
		/// <summary>
		/// 入力エリアの判定方法
		/// </summary>
		public enum RectMode
		{
			None,
			AllRect,
			Rect,
		}

		public InputLayerType Type { get; private set; }
		public int Priority { get; private set; }
		public Rect LayerRect { get; set; }
		public RectMode rectMode { get; private set; }

		public bool IsActive { get; private set; } = true;
		public bool IsMouseActive { get; private set; } = true;
		public bool IsDispose { get; private set; }

		public Dictionary<KeyCode, InputStatusKey> StatusKeys { get; } = new Dictionary<KeyCode, InputStatusKey>();
		public InputStatusPress InputStatusTouch { get; } = new InputStatusPress(InputType.Touch);
		public InputStatusMouseMove MouseMove { get; private set; }
		public InputStatusTouchMove TouchMove { get; private set; }
		public List<DragEventInfo> DragEventInfos { get; private set; }

		public LayerInput(InputLayerType type, int priority)
		{
			Type = type;
			Priority = priority;
			rectMode = RectMode.AllRect;
			LayerRect = SingletonClass<LayerInputManager>.Instance.GetAllRect();
			Register();
		}

		public LayerInput(InputLayerType type, int priority, Rect rect)
		{
			Type = type;
			Priority = priority;
			rectMode = RectMode.Rect;
			LayerRect = rect;
			Register();
		}

		/// <summary>
		/// The right button is read through MouseRight, so every layer holds it; the manager then
		/// counts this layer's keys.
		/// </summary>
		private void Register()
		{
			StatusKeys[KeyCode.Mouse1] = new InputStatusKey(KeyCode.Mouse1);
			SingletonClass<LayerInputManager>.Instance.AddLayer(this);
		}

		/// <summary>
		/// キーの状態: None for a key this layer has not registered.
		/// </summary>
		public InputState this[KeyCode keyCode]
		{
			get
			{
				InputStatusKey status;
				return StatusKeys.TryGetValue(keyCode, out status) ? status.State : InputState.None;
			}
		}

		public InputState Touch { get { return InputStatusTouch.State; } }
		public InputState MouseRight { get { return this[KeyCode.Mouse1]; } }

		public Vector2 MouseScrollDelta
		{
			get
			{
				if (!IsActive || !IsMouseActive)
				{
					return Vector2.zero;
				}
				return SingletonClass<LayerInputManager>.Instance.GetMouseScrollDelta(this);
			}
		}

		/// <summary>
		/// キーを登録する
		/// </summary>
		public void AddKey(KeyCode keyCode)
		{
			if (StatusKeys.ContainsKey(keyCode))
			{
				return;
			}
			StatusKeys[keyCode] = new InputStatusKey(keyCode);
			SingletonClass<LayerInputManager>.Instance.AddKey(keyCode);
		}

		/// <summary>
		/// ドラッグイベントを登録する
		/// </summary>
		public DragEventInfo AddDragEvent(DragButtonID id, EventHandler<DragEventArgs> handler)
		{
			if (DragEventInfos == null)
			{
				DragEventInfos = new List<DragEventInfo>();
			}
			var info = new DragEventInfo(id);
			info.DragEvent += handler;
			DragEventInfos.Add(info);
			return info;
		}

		public void SetActive(bool active)
		{
			IsActive = active;
		}

		public void SetMouseActive(bool active)
		{
			IsMouseActive = active;
		}

		public void _SetTouchMoveStatusFromManager(InputStatusTouchMove touchMove)
		{
			TouchMove = touchMove;
		}

		public void _SetHoverMoveStatusFromManager(InputStatusMouseMove mouseMove)
		{
			MouseMove = mouseMove;
		}
	}
}

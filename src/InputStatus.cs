using System;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 拡張メソッド　InputStateの判定
	/// </summary>
	public static class InputStateExtension
	{
		/// <summary>
		/// 押している状態か
		/// </summary>
		public static bool Now(this InputState state)
		{
			// InputState holds the current press in the Down bit and the previous frame's press in
			// the Up bit; Now tests the current bit.
			return (state & InputState.Down) != 0;
		}
		/// <summary>
		/// 一つ前に押していたか
		/// </summary>
		public static bool Old(this InputState state)
		{
			return (state & InputState.Up) != 0;
		}
		/// <summary>
		/// 押した瞬間か
		/// </summary>
		public static bool Down(this InputState state)
		{
			// Down is only the current bit, i.e. pressed this frame and not the last.
			return state == InputState.Down;
		}
		/// <summary>
		/// 離した瞬間か
		/// </summary>
		public static bool Up(this InputState state)
		{
			// Up is only the previous bit, i.e. released this frame.
			return state == InputState.Up;
		}
		/// <summary>
		/// 押し続けているか
		/// </summary>
		public static bool Press(this InputState state)
		{
			return state == InputState.Press;
		}
		public static bool None(this InputState state)
		{
			return state == InputState.None;
		}
	}

	/// <summary>
	/// 移動する入力の基底クラス
	/// </summary>
	public class InputStatusMove : InputStatusBase
	{
		/// <summary>
		/// 現在地
		/// </summary>
		public Vector2 NowPosition { get; protected set; }

		/// <summary>
		/// 1フレーム前の座標
		/// </summary>
		public Vector2 OldPosition { get; protected set; }

		/// <summary>
		/// 移動量
		/// </summary>
		public Vector2 DeltaPosition
		{
			get
			{
				return NowPosition - OldPosition;
			}
		}

		/// <summary>
		/// Manager用 現在座標の更新
		/// </summary>
		/// <param name="position"></param>
		public void _SetPositionFromManager(Vector2 position)
		{
			// Keeps the last position so DeltaPosition gives movement over one update.
			OldPosition = NowPosition;
			NowPosition = position;
		}
	}

	/// <summary>
	/// タッチ移動入力の状態
	/// </summary>
	public class InputStatusTouchMove : InputStatusMove
	{
		/// <summary>
		/// 移動開始地点
		/// </summary>
		public Vector2 StartPosition { get; protected set; }

		/// <summary>
		/// 移動入力のコンストラクタ
		/// </summary>
		public InputStatusTouchMove(Vector2 pos)
		{
			Type = InputType.TouchMove;
			// All three positions start equal, so both deltas begin at zero.
			OldPosition = pos;
			NowPosition = pos;
			StartPosition = pos;
		}

		/// <summary>
		/// Manager用 開始地点の更新
		/// </summary>
		/// <param name="position"></param>
		public void _SetStartPositionFromManager(Vector2 position)
		{
			StartPosition = position;
		}

	}

	/// <summary>
	/// 入力状態の基底クラス
	/// </summary>
	public class InputStatusBase
	{
		public InputType Type { get; protected set; }
	}

	/// <summary>
	/// キーボード入力
	/// </summary>
	public class InputStatusKey : InputStatusPress
	{
		/// <summary>
		/// キー
		/// </summary>
		public KeyCode KeyCode { get; protected set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public InputStatusKey(KeyCode keyCode)
		{
			Type = InputType.Key;
			KeyCode = keyCode;
		}
	}
}

using System;

namespace DalraDor
{
	/// <summary>
	/// 入力状態: Down is the press of this frame, Up the press of the frame before.
	/// </summary>
	[Flags]
	public enum InputState
	{
		None = 0,
		Down = 1,
		Up = 2,
		Press = Down | Up,
	}
}

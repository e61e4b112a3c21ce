/*
 * Mouse-move input status, marked with InputType.MouseMove when it is constructed.
 */
namespace DalraDor
{
	/// <summary>
	/// マウス移動入力の状態
	/// </summary>
	public class InputStatusMouseMove : InputStatusMove
	{
		public InputStatusMouseMove()
		{
			Type = InputType.MouseMove;
		}
	}
}

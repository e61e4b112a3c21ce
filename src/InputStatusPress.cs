/*
 * Holds a pressed input's InputState, which code outside this class or its subclasses can change
 * only through _SetStateFromManager.
 */
namespace DalraDor
{
	/// <summary>
	/// 押す入力の状態
	/// </summary>
	public class InputStatusPress : InputStatusBase
	{
		public InputState State { get; protected set; }

		public InputStatusPress()
		{
		}

		public InputStatusPress(InputType type)
		{
			Type = type;
		}

		/// <summary>
		/// Manager用 状態の更新
		/// </summary>
		public void _SetStateFromManager(InputState state)
		{
			State = state;
		}
	}
}

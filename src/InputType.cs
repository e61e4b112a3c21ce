namespace DalraDor
{
	/// <summary>
	/// 入力の種類
	/// </summary>
	public enum InputType
	{
		Key,
		Touch,
		MouseMove,
		TouchMove,
	}
}

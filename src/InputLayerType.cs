namespace DalraDor
{
	/// <summary>
	/// 入力レイヤーの種類: layers of a lower value take the input first.
	/// </summary>
	public enum InputLayerType
	{
		System,
		UserInterface,
	}
}

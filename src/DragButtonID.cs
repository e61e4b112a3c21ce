namespace DalraDor
{
	/// <summary>
	/// ドラッグに使うボタン
	/// </summary>
	public enum DragButtonID
	{
		Touch,
		RightButton,
	}
}

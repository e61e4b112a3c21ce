namespace DalraDor
{
	/// <summary>
	/// レイヤーセットの種類
	/// </summary>
	public enum LayerSetType
	{
		Unknown,
		Visual2D,
		Visual3D,
		Novel,
		UI,
		Fes,
	}
}

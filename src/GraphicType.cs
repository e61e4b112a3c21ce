namespace DalraDor
{
	/// <summary>
	/// グラフィックの種類: the script names are in GraphicTypeExtend. Bg to Md are graphics.
	/// </summary>
	public enum GraphicType
	{
		Bg,
		Cg,
		Eg,
		Fg,
		Fw,
		Pl,
		Md,
		Mpl,
		Fmpl,
		Epl,
		Cam,
	}
}

namespace DalraDor
{
	/// <summary>
	/// レイヤーの種類: the high 16 bits of a CsLayerId.
	/// </summary>
	public enum LayerType
	{
		Unknown = 0,
		Layer,
		Graphic,
		NovelLayer,
		PlaneBase,
		Plane,
		RenderTexturePlane,
		VideoPlane,
		EfkPlane,
		EfkPlane3D,
		EplPlane,
	}
}

namespace DalraDor
{
	/// <summary>
	/// スクリプトのカメラの種類
	/// </summary>
	public enum CameraType
	{
		Camera,
	}
}

namespace DalraDor.Status
{
	/// <summary>
	/// カメラの表示状態
	/// </summary>
	public class CameraVisualStatus : CommonVisualStatus
	{
	}
}

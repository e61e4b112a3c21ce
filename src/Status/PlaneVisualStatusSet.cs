/*
 * Gives the set PlaneVisualStatus objects for both its states.
 */
namespace DalraDor.Status
{
	/// <summary>
	/// プレーンの表示状態のセット
	/// </summary>
	public class PlaneVisualStatusSet : CommonVisualStatusSet
	{
		protected override CommonVisualStatus CreateStatus()
		{
			return new PlaneVisualStatus();
		}
	}
}

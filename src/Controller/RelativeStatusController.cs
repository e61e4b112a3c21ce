/*
 * Ends the one-shot motions of the registered relative statuses and reports whether they have
 * ended, using the same rule as PlaneController. It reads the shared RelativeStatusManager on each
 * call.
 */
namespace DalraDor.Controller
{
	/// <summary>
	/// 相対ステータスのコントローラ
	/// </summary>
	public class RelativeStatusController : SingletonClass<RelativeStatusController>
	{
		private RelativeStatusManager relativeStatusManager = KeyManager<RelativeStatusManager, RelativeStatus>.Instance;

		/// <summary>
		/// Same rule as the graphic version: entries with a continuation motion are left alone.
		/// </summary>
		public void TerminateOneshotMotion()
		{
			foreach (RelativeStatus status in relativeStatusManager.Values)
			{
				if (status.IsIncludeContinuation == false && status.GetMotionList().Count > 0)
				{
					// Unlike the plane version, nothing applies the status afterwards; the
					// zero-time steps around TerminateMotion only leave the end values in the
					// status.
					status.UpdateMotion(0.0f);
					status.TerminateMotion();
					status.UpdateMotion(0.0f);
					status.ClearMotion();
				}
			}
		}

		public bool IsTerminateOneshotMotion()
		{
			foreach (RelativeStatus status in relativeStatusManager.Values)
			{
				// Returns true when nothing is registered.
				if (status.IsIncludeContinuation == false && status.IsTerminateMotion == false)
				{
					return false;
				}
			}
			return true;
		}

		public void CommandClearAll()
		{
			foreach (RelativeStatus status in relativeStatusManager.Values)
			{
				status.ClearStatus();
			}
		}
	}
}

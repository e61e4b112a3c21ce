using UnityEngine;

namespace DalraDor.Config
{
	/// <summary>
	/// An add-on screen that a FeScript starts over the scene: Initialize takes the script's
	/// parameters, and the exit code (-1 while it runs) is what the script reads as _EXITCODE_.
	/// </summary>
	public class AddOnGameObject : MonoBehaviour
	{
		protected int exitCode = -1;

		public virtual void Initialize(string[] param)
		{
		}

		public virtual void Exit()
		{
		}

		public int GetExitCode()
		{
			return this.exitCode;
		}
	}
}

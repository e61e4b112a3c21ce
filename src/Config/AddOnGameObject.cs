using UnityEngine;

namespace DalraDor.Config
{
	/// <summary>
	/// An add-on screen that a FeScript starts over the scene (its "addon" command instantiates
	/// the prefab at "AddOn/" + name): Initialize takes the script's parameters, and the exit code
	/// (-1 while it runs) is what the script reads as _EXITCODE_ until its "exit" command ends it.
	/// </summary>
	public class AddOnGameObject : MonoBehaviour
	{
		protected int exitCode = -1;

		/// <summary>
		/// Starts the add-on: it shows and runs until it sets an exit code.
		/// </summary>
		public virtual void Initialize(string[] param)
		{
			exitCode = -1;
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Ends the add-on: it hides and its exit code is -1 again.
		/// </summary>
		public virtual void Exit()
		{
			exitCode = -1;
			gameObject.SetActive(false);
		}

		public int GetExitCode()
		{
			return this.exitCode;
		}
	}
}

namespace DalraDor.Module
{
	/// <summary>
	/// A part of the engine that ModuleManager initializes and updates each frame.
	/// </summary>
	public class ModuleBase
	{
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Runs once before the fixed steps of a frame.
		/// </summary>
		public virtual void BeforeUpdate()
		{
		}

		public virtual void Update(float deltaTime)
		{
		}

		public virtual void ToggleDevelopView(bool isActive)
		{
		}
	}
}

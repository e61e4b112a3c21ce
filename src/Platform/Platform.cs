namespace DalraDor.Platform
{
	/// <summary>
	/// The device the engine runs on, set once at start.
	/// </summary>
	public class Platform
	{
		public enum platform
		{
			WindowsDevice,
			WindowsEditor,
		}

		private static platform current = platform.WindowsDevice;

		public static void Set(platform value)
		{
			current = value;
		}

		public static platform Get()
		{
			return current;
		}
	}
}

namespace DalraDor.Develop
{
	/// <summary>
	/// The VRAM view of the develop tools. DevelopManager only creates it; it has no view of its
	/// own to show.
	/// </summary>
	public class VramView
	{
	}
}

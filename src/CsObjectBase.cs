namespace DalraDor
{
	/// <summary>
	/// Root of the script-controlled objects.
	/// </summary>
	public abstract class CsObjectBase
	{
	}
}

namespace DalraDor
{
	/// <summary>
	/// Marks the objects that a KeyManager stores under a key name.
	/// </summary>
	public interface IKeyName
	{
	}
}

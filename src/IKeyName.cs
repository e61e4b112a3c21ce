namespace DalraDor
{
	/// <summary>
	/// An object that a KeyManager stores under a key name, and that takes that name.
	/// </summary>
	public interface IKeyName
	{
		void UpdateKeyName(string keyName);
	}
}

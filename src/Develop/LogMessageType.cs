namespace DalraDor.Develop
{
	/// <summary>
	/// The kind of a line DevelopBase.WriteLine writes.
	/// </summary>
	public enum LogMessageType
	{
		Normal,
		Error,
	}
}

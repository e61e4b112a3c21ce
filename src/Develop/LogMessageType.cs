namespace DalraDor.Develop
{
	public enum LogMessageType
	{
		Normal,
		Error,
	}
}

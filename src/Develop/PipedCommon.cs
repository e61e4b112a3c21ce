namespace DalraDor.Develop
{
	/// <summary>
	/// What both ends of the develop pipe agree on.
	/// </summary>
	public class PipedCommon
	{
		/// <summary>
		/// The status byte that opens each exchange: SendData carries one PipedData to the game,
		/// SendRecv one PipedData that the game answers with another. Any other value ends the
		/// connection.
		/// </summary>
		public enum DataStatus
		{
			SendData = 1,
			SendRecv = 2,
		}
	}
}

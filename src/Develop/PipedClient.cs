namespace DalraDor.Develop
{
	public class PipedClient
	{
		public PipedClient(string pipeName)
		{
		}

		protected virtual void DebugMessage(string msg)
		{
		}
	}
}

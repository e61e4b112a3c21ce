namespace DalraDor.Module.FeScript
{
	public class FeScriptObjectManager
	{
		public FeScriptPlayer scriptPlayer { get; private set; }

		public FeScriptObjectManager(FeScriptPlayer player)
		{
			this.scriptPlayer = player;
		}
	}
}

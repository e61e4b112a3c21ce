namespace DalraDor.Module.FeScript
{
	public class FeScriptObjectSound : FeScriptObject
	{
		public FeScriptObjectSound(FeScriptObjectManager manager, int id) : base(manager, id)
		{
		}
	}
}

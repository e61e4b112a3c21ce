namespace DalraDor.Module.FeScript
{
	public class FeScriptObjectBgButton : FeScriptObject
	{
		public FeScriptObjectBgButton(FeScriptObjectManager manager, int id) : base(manager, id)
		{
		}
	}
}

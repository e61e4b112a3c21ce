namespace DalraDor.Module.FeScript
{
	public class FeScriptMainCommand
	{
	}
}

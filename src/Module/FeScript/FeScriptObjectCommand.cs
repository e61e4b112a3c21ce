namespace DalraDor.Module.FeScript
{
	public class FeScriptObjectCommand
	{
	}
}

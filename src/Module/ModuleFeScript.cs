namespace DalraDor.Module
{
	public class ModuleFeScript : ModuleBase
	{
		public static class FeScript
		{
		}
	}
}

namespace DalraDor.Module
{
	public class ModuleDalraDor2 : ModuleBase
	{
		public static class DalraDor2
		{
		}
	}
}

namespace DalraDor.Module.DalraDor2
{
	public class Cs2Data
	{
		public Cs2Data(Cs2Player player)
		{
		}
	}
}

namespace DalraDor.Text
{
	public class SeparateBase
	{
	}
}

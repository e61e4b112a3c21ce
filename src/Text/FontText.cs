namespace DalraDor.Text
{
	public class FontText
	{
	}
}

namespace DalraDor.Text
{
	public class TextSeparator
	{
	}
}

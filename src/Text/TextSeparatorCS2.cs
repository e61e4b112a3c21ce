namespace DalraDor.Text
{
	public class TextSeparatorCS2 : TextSeparator
	{
	}
}

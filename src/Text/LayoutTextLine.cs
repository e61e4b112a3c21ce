namespace DalraDor.Text
{
	public class LayoutTextLine
	{
	}
}

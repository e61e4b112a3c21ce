namespace DalraDor.Text
{
	public class LayoutFontSize
	{
	}
}

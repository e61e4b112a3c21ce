namespace DalraDor.Text
{
	public class LayoutFontSizeDalraDor : LayoutFontSize
	{
	}
}

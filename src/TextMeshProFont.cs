namespace DalraDor
{
	public class TextMeshProFont
	{
	}
}

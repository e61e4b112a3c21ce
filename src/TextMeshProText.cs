namespace DalraDor
{
	public class TextMeshProText
	{
	}
}

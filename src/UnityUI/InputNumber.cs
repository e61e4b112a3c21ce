namespace DalraDor.UnityUI
{
	public class InputNumber
	{
	}
}

namespace DalraDor.UnityUI
{
	public class InputVector
	{
	}
}

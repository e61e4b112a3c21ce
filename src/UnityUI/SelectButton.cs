namespace DalraDor.UnityUI
{
	public class SelectButton
	{
	}
}

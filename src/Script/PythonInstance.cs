namespace DalraDor.Script
{
	public class PythonInstance
	{
	}
}

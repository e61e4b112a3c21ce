namespace DalraDor.Script
{
	public class PythonManager : SingletonClass<PythonManager>
	{
	}
}

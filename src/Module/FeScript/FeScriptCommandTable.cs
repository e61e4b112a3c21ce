namespace DalraDor.Module.FeScript
{
	public class FeScriptCommandTable<T> : SingletonClass<FeScriptCommandTable<T>>
	{
	}
}

namespace DalraDor
{
	/// <summary>
	/// Base of the plain (non-component) singletons. Instance creates the object on first use and
	/// runs its _Initialize once.
	/// </summary>
	public class SingletonClass<T> where T : SingletonClass<T>, new()
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new T();
					instance._Initialize();
				}
				return instance;
			}
		}

		protected virtual void _Initialize()
		{
		}
	}
}

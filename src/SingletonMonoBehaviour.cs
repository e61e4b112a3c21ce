using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Base of the component singletons. Instance is the scene's object of type T, or a new
	/// GameObject holding the component when the scene has none.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Object.FindObjectOfType<T>();
					if (instance == null)
					{
						instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				return instance;
			}
		}
	}
}

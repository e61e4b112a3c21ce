using System.Collections.Generic;

namespace DalraDor
{
	/// <summary>
	/// A singleton that keeps objects by key. Add lets the manager handle the object it replaces
	/// (BeforeOverWrite); the indexer only stores, and answers null for a missing key.
	/// </summary>
	public class KeyManager<TManager, T> : SingletonClass<TManager>
		where TManager : KeyManager<TManager, T>, new()
		where T : class
	{
		protected Dictionary<string, T> objectList = new Dictionary<string, T>();

		public Dictionary<string, T>.KeyCollection Keys
		{
			get { return this.objectList.Keys; }
		}

		public Dictionary<string, T>.ValueCollection Values
		{
			get { return this.objectList.Values; }
		}

		public T this[string key]
		{
			get
			{
				T value;
				this.objectList.TryGetValue(key, out value);
				return value;
			}
			set { this.objectList[key] = value; }
		}

		public bool ContainsKey(string key)
		{
			return this.objectList.ContainsKey(key);
		}

		public void Add(string key, T value)
		{
			this.BeforeOverWrite(key, value);
			this.objectList[key] = value;
		}

		public bool Remove(string key)
		{
			return this.objectList.Remove(key);
		}

		public virtual void BeforeOverWrite(string key, T newObject)
		{
		}
	}
}

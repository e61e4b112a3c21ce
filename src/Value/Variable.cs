using System.Collections.Generic;
using ProtoBuf;

namespace DalraDor.Value
{
	/// <summary>
	/// A numbered table of script variables. An index at or past Count reads and writes the
	/// parent table (the global set), so a task's locals sit on top of the globals.
	/// </summary>
	[ProtoContract]
	public class Variable<T>
	{
		[ProtoMember(1, OverwriteList = true)]
		private T[] values;

		/// <summary>
		/// Names of fixed slots (the named ints); null when the table has none.
		/// </summary>
		private readonly Dictionary<string, int> names;

		public Variable()
			: this(0, default(T), null)
		{
		}

		public Variable(int count, T initialValue, Dictionary<string, int> names)
		{
			this.values = new T[count];
			for (int n = 0; n < count; n++)
			{
				this.values[n] = initialValue;
			}
			this.names = names;
		}

		public Variable<T> ParentVariable { get; set; }

		public int Count
		{
			get { return this.values.Length; }
		}

		public T this[int index]
		{
			get
			{
				if (index >= this.values.Length && this.ParentVariable != null)
				{
					return this.ParentVariable[index];
				}
				return this.values[index];
			}
			set
			{
				if (index >= this.values.Length && this.ParentVariable != null)
				{
					this.ParentVariable[index] = value;
					return;
				}
				this.values[index] = value;
			}
		}

		/// <summary>
		/// True when index is a slot of this table or of a parent.
		/// </summary>
		public bool Contains(int index)
		{
			if (index < 0)
			{
				return false;
			}
			if (index < this.values.Length)
			{
				return true;
			}
			return this.ParentVariable != null && this.ParentVariable.Contains(index);
		}

		/// <summary>
		/// The slot of a named variable, or -1 when the name is unknown.
		/// </summary>
		public int IndexOf(string name)
		{
			int index;
			if (this.names != null && this.names.TryGetValue(name, out index))
			{
				return index;
			}
			return -1;
		}

		public void SetValue<TValue>(string name, TValue value)
		{
			this[this.IndexOf(name)] = (T)(object)value;
		}

		public void SetValue<TValue>(int index, TValue value)
		{
			this[index] = (T)(object)value;
		}

		/// <summary>
		/// Copies the values of from into this table, as far as both reach.
		/// </summary>
		public void CopyValue(Variable<T> from)
		{
			System.Array.Copy(from.values, this.values, System.Math.Min(from.values.Length, this.values.Length));
		}
	}
}

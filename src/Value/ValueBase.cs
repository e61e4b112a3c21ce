namespace DalraDor.Value
{
	/// <summary>
	/// One value of an expression: an int, a bool or a string. An empty value (Type None) stands
	/// for a calculation that failed.
	/// </summary>
	public class ValueBase
	{
		public enum ValueType
		{
			None,
			Int,
			Bool,
			String,
		}

		public ValueType Type { get; private set; }

		private readonly int intValue;
		private readonly bool boolValue;
		private readonly string stringValue;

		public ValueBase()
		{
			this.Type = ValueType.None;
		}

		public ValueBase(int value)
		{
			this.Type = ValueType.Int;
			this.intValue = value;
		}

		public ValueBase(bool value)
		{
			this.Type = ValueType.Bool;
			this.boolValue = value;
		}

		public ValueBase(string value)
		{
			this.Type = ValueType.String;
			this.stringValue = value ?? "";
		}

		/// <summary>
		/// True for an int value; otherwise value is -1.
		/// </summary>
		public bool GetInt(out int value)
		{
			value = this.Type == ValueType.Int ? this.intValue : -1;
			return this.Type == ValueType.Int;
		}

		/// <summary>
		/// True for a bool value; otherwise value is false.
		/// </summary>
		public bool GetBool(out bool value)
		{
			value = this.Type == ValueType.Bool && this.boolValue;
			return this.Type == ValueType.Bool;
		}

		public override string ToString()
		{
			switch (this.Type)
			{
				case ValueType.Int:
					return this.intValue.ToString();
				case ValueType.Bool:
					return this.boolValue ? "true" : "false";
				case ValueType.String:
					return this.stringValue;
			}
			return "";
		}
	}
}

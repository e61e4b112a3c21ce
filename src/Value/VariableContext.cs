using System.Collections.Generic;
using VariableFormatChar = global::Value.VariableFormatChar;

namespace DalraDor.Value
{
	/// <summary>
	/// What expressions work on: the active variable set, the characters that open its
	/// variables, and the default value that "@" reads.
	/// </summary>
	public class VariableContext
	{
		private VariableSet variableSet;

		public List<VariableFormatChar> FormatChars { get; private set; } = VariableFormatChar.GetFesList();

		/// <summary>
		/// The value of "@"; null until SetDefault. SetDefault makes a new value, so a value read
		/// here stays as it was.
		/// </summary>
		public ValueBase DefaultValue { get; private set; }

		public VariableSet GetVariable()
		{
			return this.variableSet;
		}

		public void SetVariable(VariableSet variableSet)
		{
			this.variableSet = variableSet;
		}

		public void SetVariableFormatChars(List<VariableFormatChar> formatChars)
		{
			this.FormatChars = formatChars;
		}

		public void SetDefault(int value)
		{
			this.DefaultValue = new ValueBase(value);
		}

		public Variable<int> IntVariable
		{
			get { return this.variableSet != null ? this.variableSet.IntVariable : null; }
		}

		public Variable<string> StringVariable
		{
			get { return this.variableSet != null ? this.variableSet.StringVariable : null; }
		}
	}
}

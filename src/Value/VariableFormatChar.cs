using System.Collections.Generic;

namespace Value
{
	/// <summary>
	/// A character that opens a numbered variable in an expression, and the table it names.
	/// </summary>
	public class VariableFormatChar
	{
		public enum VariableType
		{
			Int,
			String,
		}

		public char Char { get; private set; }

		public VariableType Type { get; private set; }

		public VariableFormatChar(char c, VariableType type)
		{
			this.Char = c;
			this.Type = type;
		}

		/// <summary>
		/// FeScript's characters: #N for an int, $N for a string.
		/// </summary>
		public static List<VariableFormatChar> GetFesList()
		{
			return new List<VariableFormatChar>
			{
				new VariableFormatChar('#', VariableType.Int),
				new VariableFormatChar('$', VariableType.String),
			};
		}
	}
}

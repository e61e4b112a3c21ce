namespace DalraDor
{
	/// <summary>
	/// Walks a string one character at a time; the expression evaluator and the CS2 if command
	/// read script lines through it. Current is '\0' past the end.
	/// </summary>
	public class StringEnumerator
	{
		private readonly string text;

		public StringEnumerator(string text)
		{
			this.text = text ?? "";
		}

		/// <summary>
		/// Index of the current character; the evaluator moves it back when it looks ahead.
		/// </summary>
		public int Position { get; set; }

		public char Current
		{
			get { return this.Position < this.text.Length ? this.text[this.Position] : '\0'; }
		}

		/// <summary>
		/// The text from the current character to the end.
		/// </summary>
		public string Remain
		{
			get { return this.Position < this.text.Length ? this.text.Substring(this.Position) : ""; }
		}

		/// <summary>
		/// Steps one character; false once the end is passed.
		/// </summary>
		public bool MoveNext()
		{
			if (this.Position < this.text.Length)
			{
				this.Position++;
			}
			return this.Position < this.text.Length;
		}

		public void SkipSpace()
		{
			while (this.Current == ' ' || this.Current == '\t')
			{
				this.MoveNext();
			}
		}

		/// <summary>
		/// True when the text at the current character starts with str; nothing moves.
		/// </summary>
		public bool Compare(string str)
		{
			return this.Position + str.Length <= this.text.Length
				&& string.CompareOrdinal(this.text, this.Position, str, 0, str.Length) == 0;
		}
	}
}

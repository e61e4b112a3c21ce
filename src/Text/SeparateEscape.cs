namespace DalraDor.Text
{
	/// <summary>
	/// An escape found in the text: its name without the leading backslash.
	/// </summary>
	public class SeparateEscape : SeparateBase
	{
		/// <summary>
		/// \n: the line is fed here.
		/// </summary>
		public const string LineFeed = "n";

		/// <summary>
		/// \@ at the end of a text: the next text goes on in the same line.
		/// </summary>
		public const string NoFeed = "@";

		public string EscapeText { get; set; }
	}
}

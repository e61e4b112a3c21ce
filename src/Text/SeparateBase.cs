namespace DalraDor.Text
{
	/// <summary>
	/// A piece of separated text: plain text, or base text with the rubi shown over it.
	/// </summary>
	public class SeparateBase
	{
		/// <summary>
		/// The text laid out in the line.
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// The reading shown in small characters over Text; null when the piece has none.
		/// </summary>
		public string Rubi { get; set; }

		public SeparateBase()
		{
		}

		public SeparateBase(string text, string rubi = null)
		{
			Text = text;
			Rubi = rubi;
		}
	}
}

using System.Collections.Generic;

namespace DalraDor.Text
{
	/// <summary>
	/// The font sizes of a layout: the size text starts at, and the sizes that the size escapes
	/// (\fss \fs \fn \fl \fll) name.
	/// </summary>
	public class LayoutFontSize
	{
		public const int DefaultSize = 24;

		private readonly Dictionary<string, int> namedSizes = new Dictionary<string, int>();

		/// <summary>
		/// The size each text starts at.
		/// </summary>
		public int FontSize { get; private set; }

		public LayoutFontSize() : this(DefaultSize)
		{
		}

		public LayoutFontSize(int fontSize)
		{
			FontSize = fontSize;
		}

		public void SetFontSize(string name, int fontSize)
		{
			namedSizes[name] = fontSize;
		}

		/// <summary>
		/// The size of that name; a name that was never set gives the starting size.
		/// </summary>
		public int GetFontSize(string name)
		{
			return namedSizes.TryGetValue(name, out int fontSize) ? fontSize : FontSize;
		}
	}
}

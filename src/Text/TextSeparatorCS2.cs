using System.Collections.Generic;
using System.Text;

namespace DalraDor.Text
{
	/// <summary>
	/// Separates CS2 message text. A backslash starts an escape: \n feeds the line, \@ at the end
	/// keeps the next text in the same line, \fss \fs \fn \fl \fll change the font size to the
	/// layout's size of that name. [base|rubi] shows rubi over base. Anything else, a backslash or
	/// bracket that starts none of these included, is plain text.
	/// </summary>
	public class TextSeparatorCS2 : TextSeparator
	{
		/// <summary>
		/// Longer names come first, so \fll is not read as \fl followed by "l".
		/// </summary>
		private static readonly string[] EscapeNames =
		{
			"fll", "fss", "fl", "fs", "fn", SeparateEscape.LineFeed, SeparateEscape.NoFeed,
		};

		public override LinkedList<SeparateBase> Separate(string text)
		{
			var separatedTexts = new LinkedList<SeparateBase>();
			var plainText = new StringBuilder();
			int n = 0;
			while (n < text.Length)
			{
				if (text[n] == '\\')
				{
					string name = FindEscapeName(text, n + 1);
					if (name != null)
					{
						AddPlainText(separatedTexts, plainText.ToString());
						plainText.Clear();
						separatedTexts.AddLast(new SeparateEscape { EscapeText = name });
						n += 1 + name.Length;
						continue;
					}
				}
				else if (text[n] == '[')
				{
					// The base runs to the first |, the rubi from there to the next ]; a ] before
					// the | or an empty base leaves the bracket as plain text.
					int bar = text.IndexOf('|', n + 1);
					int close = bar < 0 ? -1 : text.IndexOf(']', bar + 1);
					int earlyClose = text.IndexOf(']', n + 1);
					if (bar > n + 1 && close > bar && earlyClose > bar)
					{
						AddPlainText(separatedTexts, plainText.ToString());
						plainText.Clear();
						string baseText = text.Substring(n + 1, bar - n - 1);
						string rubi = text.Substring(bar + 1, close - bar - 1);
						separatedTexts.AddLast(new SeparateBase(baseText, rubi));
						n = close + 1;
						continue;
					}
				}
				plainText.Append(text[n]);
				n++;
			}
			AddPlainText(separatedTexts, plainText.ToString());
			return separatedTexts;
		}

		private static string FindEscapeName(string text, int start)
		{
			foreach (var name in EscapeNames)
			{
				if (start + name.Length <= text.Length && string.CompareOrdinal(text, start, name, 0, name.Length) == 0)
				{
					return name;
				}
			}
			return null;
		}
	}
}

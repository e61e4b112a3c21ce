using System.Collections.Generic;

namespace DalraDor.Text
{
	/// <summary>
	/// Separates a text into the pieces the layout places. This one knows no markup: the whole
	/// text is one plain piece.
	/// </summary>
	public class TextSeparator
	{
		public virtual LinkedList<SeparateBase> Separate(string text)
		{
			var separatedTexts = new LinkedList<SeparateBase>();
			AddPlainText(separatedTexts, text);
			return separatedTexts;
		}

		/// <summary>
		/// Adds a plain piece; an empty text adds nothing.
		/// </summary>
		protected static void AddPlainText(LinkedList<SeparateBase> separatedTexts, string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				separatedTexts.AddLast(new SeparateBase(text));
			}
		}
	}
}

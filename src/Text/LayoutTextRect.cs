using System.Collections.Generic;

namespace DalraDor.Text
{
	public class LayoutTextRect
	{
		public virtual void Dispose()
		{
		}

		public virtual void Clear()
		{
		}

		public virtual void Add(string text)
		{
		}

		protected virtual TextSeparator GetDefaultTextSeparator()
		{
			return null;
		}

		protected virtual LayoutFontSize GetDefaultLayoutFontSize()
		{
			return null;
		}

		protected virtual LayoutTextChar CreateTextChar(string text, float fontSize)
		{
			return null;
		}

		protected virtual void ControlIndent(string text)
		{
		}

		protected virtual bool IsTextEndFeed(LinkedList<SeparateBase> separatedTexts)
		{
			return true;
		}

		protected virtual void AfterNormalizePosition(LayoutTextLine textLine)
		{
		}
	}
}

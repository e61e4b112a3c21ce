using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DalraDor.Text
{
	/// <summary>
	/// Lays text out in a rectangle. Each added text is separated into pieces by the text
	/// separator; its characters are placed one after another along the line, which wraps at the
	/// width (a character that must not start a line may hang into the kinsoku margin instead), and
	/// lines follow one another with the line-feed space between them. Rubi stands over its base
	/// text. Once a line is done its characters are aligned to its bottom and handed to
	/// AfterNormalizePosition. Positions are measured in the area: X to the right, Y downward.
	/// </summary>
	public class LayoutTextRect
	{
		/// <summary>
		/// Characters that must not start a line: closing brackets, punctuation, small kana and the
		/// long vowel mark.
		/// </summary>
		private const string KinsokuChars = "、。，．,.・：；:;？！?!ー～…‥）)］]｝}〕〉》」』】ゝゞ々ぁぃぅぇぉっゃゅょゎァィゥェォッャュョヮヵヶ";

		protected TextSeparator textSeparator;

		private Rect rect;
		private float kinsokuMargin;
		private float? lineFeedSpaceSize;
		private readonly List<LayoutTextLine> textLines = new List<LayoutTextLine>();

		/// <summary>
		/// The line being filled; it is normalized when the line feeds or the text ends.
		/// </summary>
		private LayoutTextLine currentLine;
		private float linePosition;
		private float lineHeight;
		private float advance;
		private bool isLineEmpty = true;
		private float offsetTime;
		private float currentFontSize;

		public Rect Rect
		{
			get { return rect; }
			set { rect = value; }
		}

		public float Width => rect.width;
		public float Height => rect.height;

		/// <summary>
		/// Vertical text runs down the Y axis and its lines follow one another along X.
		/// </summary>
		public bool IsVertical { get; set; }

		/// <summary>
		/// Without rubi, only the base text of [base|rubi] is shown.
		/// </summary>
		public bool IsEnableRubi { get; set; } = true;

		public LayoutFontSize LayoutFontSize { get; private set; }

		/// <summary>
		/// The size each text starts at.
		/// </summary>
		public float TextFontSize => LayoutFontSize.FontSize;

		public List<LayoutTextLine> TextLines => textLines;

		/// <summary>
		/// Where every line after the first starts; Clear sets it back to 0.
		/// </summary>
		protected float IndentOffset { get; set; }

		/// <summary>
		/// The space between lines; half the font size until it is set.
		/// </summary>
		private float LineFeedSpace => lineFeedSpaceSize ?? TextFontSize / 2;

		private float LineSize => IsVertical ? Height : Width;

		public LayoutTextRect()
		{
			textSeparator = GetDefaultTextSeparator();
			LayoutFontSize = GetDefaultLayoutFontSize();
		}

		public virtual void Dispose()
		{
			Clear();
		}

		/// <summary>
		/// Removes every character and starts again at the top-left of the area.
		/// </summary>
		public virtual void Clear()
		{
			foreach (var line in textLines)
			{
				foreach (var textChar in line.LineText)
				{
					textChar.Dispose();
				}
			}
			textLines.Clear();
			currentLine = null;
			linePosition = 0;
			lineHeight = 0;
			advance = 0;
			isLineEmpty = true;
			offsetTime = 0;
			IndentOffset = 0;
		}

		/// <summary>
		/// Lays a text out after the text already there. It starts at the layout's font size, and
		/// the line feeds after it unless IsTextEndFeed says no or it already ended with \n.
		/// </summary>
		public virtual void Add(string text)
		{
			ControlIndent(text);
			currentFontSize = TextFontSize;

			var separatedTexts = textSeparator.Separate(text);
			bool isFed = false;
			foreach (var separated in separatedTexts)
			{
				isFed = false;
				if (separated is SeparateEscape escape)
				{
					isFed = AddEscape(escape.EscapeText);
				}
				else if (separated.Rubi != null)
				{
					AddRubi(separated.Text, separated.Rubi);
				}
				else
				{
					foreach (var c in SplitChars(separated.Text))
					{
						AddChar(c, currentFontSize, true);
					}
				}
			}

			CloseLine();
			if (!isFed && IsTextEndFeed(separatedTexts))
			{
				FeedLine();
			}
		}

		public void Add(string[] texts)
		{
			foreach (var text in texts)
			{
				Add(text);
			}
		}

		public void SetFontSize(LayoutFontSize layoutFontSize)
		{
			LayoutFontSize = layoutFontSize;
		}

		/// <summary>
		/// The line wraps this far before the width; only characters that must not start a line go
		/// into it.
		/// </summary>
		public void SetKinsokuMargin(int marginSize)
		{
			kinsokuMargin = marginSize;
		}

		public void SetLineFeedSpaceSize(int size)
		{
			lineFeedSpaceSize = size;
		}

		/// <summary>
		/// Writes each line's characters with their position, size and offset to a file.
		/// </summary>
		public void LogOutput(string path)
		{
			var log = new StringBuilder();
			foreach (var line in textLines)
			{
				log.Append("line ").Append(line.LinePosition).AppendLine();
				foreach (var c in line.LineText)
				{
					log.Append(c.Text).Append('\t').Append(c.PositionX).Append('\t').Append(c.PositionY)
						.Append('\t').Append(c.FontWidth).Append('\t').Append(c.OffsetTime).AppendLine();
				}
			}
			System.IO.File.WriteAllText(path, log.ToString());
		}

		protected virtual TextSeparator GetDefaultTextSeparator()
		{
			return new TextSeparator();
		}

		protected virtual LayoutFontSize GetDefaultLayoutFontSize()
		{
			return new LayoutFontSize();
		}

		protected virtual LayoutTextChar CreateTextChar(string text, float fontSize)
		{
			return new LayoutTextChar(text, fontSize);
		}

		/// <summary>
		/// Called with each text before it is laid out, to set IndentOffset.
		/// </summary>
		protected virtual void ControlIndent(string text)
		{
		}

		/// <summary>
		/// Whether the line feeds after the text.
		/// </summary>
		protected virtual bool IsTextEndFeed(LinkedList<SeparateBase> separatedTexts)
		{
			return true;
		}

		/// <summary>
		/// Called once for each finished line, with its characters at their final positions.
		/// </summary>
		protected virtual void AfterNormalizePosition(LayoutTextLine textLine)
		{
		}

		/// <summary>
		/// Returns true when the escape fed the line.
		/// </summary>
		private bool AddEscape(string escapeText)
		{
			switch (escapeText)
			{
				case SeparateEscape.LineFeed:
					FeedLine();
					return true;
				case SeparateEscape.NoFeed:
					return false;
				default:
					currentFontSize = LayoutFontSize.GetFontSize(escapeText);
					return false;
			}
		}

		/// <summary>
		/// The base text stays in one line: it wraps as a whole. The rubi, at half the base size, is
		/// centred over it and appears while the base does.
		/// </summary>
		private void AddRubi(string baseText, string rubi)
		{
			var baseChars = SplitChars(baseText);
			float baseWidth = 0;
			foreach (var c in baseChars)
			{
				baseWidth += LayoutTextChar.GetAdvanceWidth(c, currentFontSize);
			}
			if (!isLineEmpty && !IsFit(baseWidth, null))
			{
				FeedLine();
			}

			float baseStart = advance;
			float baseOffsetTime = offsetTime;
			foreach (var c in baseChars)
			{
				AddChar(c, currentFontSize, false);
			}
			if (!IsEnableRubi)
			{
				return;
			}

			float rubiSize = currentFontSize / 2;
			var rubiChars = SplitChars(rubi);
			float rubiWidth = 0;
			foreach (var c in rubiChars)
			{
				rubiWidth += LayoutTextChar.GetAdvanceWidth(c, rubiSize);
			}
			float position = baseStart + (baseWidth - rubiWidth) / 2;
			for (int i = 0; i < rubiChars.Count; i++)
			{
				var textChar = CreateTextChar(rubiChars[i], rubiSize);
				textChar.RubiBaseSize = currentFontSize;
				textChar.LinePosition = position;
				textChar.OffsetTime = baseOffsetTime + baseWidth * i / rubiChars.Count;
				currentLine.LineText.Add(textChar);
				position += textChar.AdvanceWidth;
			}
		}

		/// <summary>
		/// Places one character, feeding the line first when it does not fit and may wrap. A line
		/// with nothing in it takes the character whatever its width.
		/// </summary>
		private void AddChar(string text, float fontSize, bool canWrap)
		{
			var textChar = CreateTextChar(text, fontSize);
			float width = textChar.AdvanceWidth;
			if (canWrap && !isLineEmpty && !IsFit(width, text))
			{
				FeedLine();
			}

			if (currentLine == null)
			{
				currentLine = new LayoutTextLine(linePosition);
			}
			textChar.LinePosition = advance;
			textChar.OffsetTime = offsetTime;
			currentLine.LineText.Add(textChar);

			advance += width;
			offsetTime += width;
			lineHeight = Mathf.Max(lineHeight, fontSize);
			isLineEmpty = false;
		}

		private bool IsFit(float width, string text)
		{
			float end = advance + width;
			if (end <= LineSize - kinsokuMargin)
			{
				return true;
			}
			return !string.IsNullOrEmpty(text) && KinsokuChars.Contains(text) && end <= LineSize;
		}

		/// <summary>
		/// Ends the line and starts the next one below it, indented by IndentOffset. An empty line
		/// takes the current font size.
		/// </summary>
		private void FeedLine()
		{
			CloseLine();
			linePosition += (lineHeight > 0 ? lineHeight : currentFontSize) + LineFeedSpace;
			lineHeight = 0;
			advance = IndentOffset;
			isLineEmpty = true;
		}

		/// <summary>
		/// Aligns the open line's characters to the bottom of the line (rubi on top of its base)
		/// and hands it on. The line itself may go on, after a text that ended with \@.
		/// </summary>
		private void CloseLine()
		{
			if (currentLine == null)
			{
				return;
			}

			foreach (var c in currentLine.LineText)
			{
				float top = linePosition + lineHeight - c.FontWidth - c.RubiBaseSize;
				if (IsVertical)
				{
					c.PositionX = top;
					c.PositionY = c.LinePosition;
				}
				else
				{
					c.PositionX = c.LinePosition;
					c.PositionY = top;
				}
			}

			var textLine = currentLine;
			currentLine = null;
			textLines.Add(textLine);
			AfterNormalizePosition(textLine);
		}

		/// <summary>
		/// The characters of a text, a surrogate pair kept as one.
		/// </summary>
		private static List<string> SplitChars(string text)
		{
			var chars = new List<string>();
			for (int n = 0; n < text.Length; n++)
			{
				if (char.IsHighSurrogate(text[n]) && n + 1 < text.Length)
				{
					chars.Add(text.Substring(n, 2));
					n++;
				}
				else
				{
					chars.Add(text.Substring(n, 1));
				}
			}
			return chars;
		}
	}
}

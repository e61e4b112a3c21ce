namespace DalraDor.Text
{
	/// <summary>
	/// One laid-out character: its text, its font size, its place in the area and its appearance
	/// delay.
	/// </summary>
	public class LayoutTextChar
	{
		/// <summary>
		/// One character; a surrogate pair stays together.
		/// </summary>
		public string Text { get; private set; }

		/// <summary>
		/// The font size the character is drawn at.
		/// </summary>
		public float FontWidth { get; private set; }

		/// <summary>
		/// The room the character takes along the line: the font size, or half of it for ASCII,
		/// Latin-1 and half-width kana.
		/// </summary>
		public float AdvanceWidth { get; private set; }

		/// <summary>
		/// The character's top-left corner in the area: X to the right, Y downward.
		/// </summary>
		public float PositionX { get; internal set; }
		public float PositionY { get; internal set; }

		/// <summary>
		/// The line length laid out before this character since the layout was cleared. A subclass
		/// turns it into a delay with its speed ratio, so the characters appear in order.
		/// </summary>
		public float OffsetTime { get; internal set; }

		/// <summary>
		/// For a rubi character, the font size of the base text it stands over; 0 otherwise.
		/// </summary>
		public float RubiBaseSize { get; internal set; }

		/// <summary>
		/// The position along the line, kept until the line is normalized.
		/// </summary>
		internal float LinePosition;

		public LayoutTextChar(string text) : this(text, LayoutFontSize.DefaultSize)
		{
		}

		public LayoutTextChar(string text, float fontSize)
		{
			Text = text;
			FontWidth = fontSize;
			AdvanceWidth = GetAdvanceWidth(text, fontSize);
		}

		public virtual void Dispose()
		{
		}

		public static float GetAdvanceWidth(string text, float fontSize)
		{
			if (string.IsNullOrEmpty(text))
			{
				return 0;
			}
			char c = text[0];
			bool isHalf = c < 0x0100 || (c >= 0xFF61 && c <= 0xFF9F);
			return isHalf ? fontSize / 2 : fontSize;
		}
	}
}

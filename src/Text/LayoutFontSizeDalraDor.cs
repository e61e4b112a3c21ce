namespace DalraDor.Text
{
	/// <summary>
	/// The engine's default sizes: 24 to start with, and half, three quarters, one, one and a half
	/// and two times that for \fss \fs \fn \fl \fll.
	/// </summary>
	public class LayoutFontSizeDalraDor : LayoutFontSize
	{
		public LayoutFontSizeDalraDor() : base(DefaultSize)
		{
			SetFontSize("fss", DefaultSize / 2);
			SetFontSize("fs", DefaultSize * 3 / 4);
			SetFontSize("fn", DefaultSize);
			SetFontSize("fl", DefaultSize * 3 / 2);
			SetFontSize("fll", DefaultSize * 2);
		}
	}
}

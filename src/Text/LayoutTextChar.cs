namespace DalraDor.Text
{
	public class LayoutTextChar
	{
		public LayoutTextChar(string text)
		{
		}

		public LayoutTextChar(string text, float fontSize)
		{
		}

		public virtual void Dispose()
		{
		}
	}
}

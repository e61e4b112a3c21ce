namespace DalraDor.Text
{
	public class SeparateEscape : SeparateBase
	{
		public string EscapeText { get; set; }
	}
}

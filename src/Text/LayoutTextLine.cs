using System.Collections.Generic;

namespace DalraDor.Text
{
	/// <summary>
	/// The characters placed in one line, or in the part of it that one text added, rubi included.
	/// </summary>
	public class LayoutTextLine
	{
		public List<LayoutTextChar> LineText { get; } = new List<LayoutTextChar>();

		/// <summary>
		/// Where the line starts along the line-feed axis, from the top (or the left when vertical)
		/// of the area.
		/// </summary>
		public float LinePosition { get; private set; }

		public LayoutTextLine(float linePosition)
		{
			LinePosition = linePosition;
		}
	}
}

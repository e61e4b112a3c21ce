namespace DalraDor
{
	/// <summary>
	/// A font for TextMesh Pro text, as the font manager lists it.
	/// </summary>
	public class TextMeshProFont
	{
		/// <summary>
		/// The font asset's object name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The name of the font family the asset was made from.
		/// </summary>
		public string FontName { get; private set; }

		/// <summary>
		/// The font with the lowest priority is the default.
		/// </summary>
		public int Priority { get; private set; }

		public TextMeshProFont(string name, string fontName, int priority)
		{
			Name = name;
			FontName = fontName;
			Priority = priority;
		}
	}
}

using UnityEngine;

namespace DalraDor.Text
{
	/// <summary>
	/// One shown character of laid-out text, as the layout drives it. A renderer implements it.
	/// </summary>
	public abstract class FontText
	{
		public abstract Color32 Color { get; set; }

		/// <summary>
		/// A held character waits unseen until its time to appear.
		/// </summary>
		public abstract bool IsHold { get; set; }

		public abstract void SetText(string text);

		public abstract void SetFontSize(int fontSize);

		/// <summary>
		/// The character's top-left corner in its layer's text area: X to the right, Y downward.
		/// </summary>
		public abstract void SetPosition(Vector3 position);

		/// <summary>
		/// Whether the character is shown once it is no longer held.
		/// </summary>
		public abstract void SetStatusDisplay(bool display);
	}
}

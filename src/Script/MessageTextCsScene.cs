using System.Collections.Generic;

namespace DalraDor.Script
{
	/// <summary>
	/// The message lines of a CS2 page read so far, with the speaker: Flow.IsMessageText adds
	/// each line. Lines count from 1; CurrentLine is the last one added.
	/// </summary>
	public class MessageTextCsScene
	{
		private readonly List<string> lines = new List<string>();

		public string NameText { get; private set; } = "";

		/// <summary>
		/// True when the line added last named a speaker (【NAME】): the window shows the name
		/// once for it.
		/// </summary>
		public bool IsSetName { get; private set; }

		public int CurrentLine
		{
			get { return this.lines.Count; }
		}

		/// <summary>
		/// The text of line n (from 1); null when there is none.
		/// </summary>
		public string this[int n]
		{
			get { return n >= 1 && n <= this.lines.Count ? this.lines[n - 1] : null; }
		}

		public string Text(int n)
		{
			return this[n];
		}

		public void Clear()
		{
			this.lines.Clear();
			this.NameText = "";
			this.IsSetName = false;
		}

		/// <summary>
		/// Adds a line; a speaker (null for none) becomes the page's name.
		/// </summary>
		public void Add(string name, string text)
		{
			this.IsSetName = name != null;
			if (name != null)
			{
				this.NameText = name;
			}
			this.lines.Add(text);
		}
	}
}

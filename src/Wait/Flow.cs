using DalraDor.Script;

namespace DalraDor.Wait
{
	/// <summary>
	/// The line rules of script text: comments, and which CS2 lines are message text.
	/// </summary>
	public class Flow
	{
		/// <summary>
		/// Cuts "//" to the end of the line, unless it stands inside a "string".
		/// </summary>
		public void CutComment(ref string line)
		{
			bool quoted = false;
			for (int n = 0; n < line.Length; n++)
			{
				if (line[n] == '"')
				{
					quoted = !quoted;
				}
				else if (!quoted && line[n] == '/' && n + 1 < line.Length && line[n + 1] == '/')
				{
					line = line.Substring(0, n);
					return;
				}
			}
		}

		/// <summary>
		/// A message line starts (after spaces and tabs) with a character that is no ASCII letter
		/// or digit and none of _#$(-*/; commands, variables and expressions start with those.
		/// </summary>
		public bool IsMessageText(string line)
		{
			string text = line.TrimStart(' ', '\t');
			if (text.Length == 0)
			{
				return false;
			}
			char c = text[0];
			bool command = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "_#$(-*/".IndexOf(c) >= 0;
			return !command;
		}

		/// <summary>
		/// Reads a message line into message: a speaker is 【NAME】 before the text.
		/// </summary>
		public bool IsMessageText(string line, MessageTextCsScene message)
		{
			if (!this.IsMessageText(line))
			{
				return false;
			}
			string text = line.Trim(' ', '\t');
			string name = null;
			int close = text.IndexOf('】');
			if (text[0] == '【' && close > 0)
			{
				name = text.Substring(1, close - 1);
				text = text.Substring(close + 1);
			}
			message.Add(name, text);
			return true;
		}
	}
}

using System.Collections.Generic;
using System.Text;

namespace DalraDor.Develop
{
	/// <summary>
	/// What a bug report needs: the scene that runs and the message texts shown since the window
	/// was last cleared. DevelopManager.SetDebugInfo logs it and copies it to the clipboard.
	/// </summary>
	public class DebugInfo
	{
		private string scriptScene = "";

		private readonly List<string> messageTexts = new List<string>();

		public void SetScriptScene(string sceneName)
		{
			this.scriptScene = sceneName;
		}

		public void AddMessageText(string text)
		{
			this.messageTexts.Add(text);
		}

		public void ClearMessageText()
		{
			this.messageTexts.Clear();
		}

		public string GetDebugText()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Scene : ").Append(this.scriptScene).Append('\n');
			foreach (string text in this.messageTexts)
			{
				sb.Append(text).Append('\n');
			}
			return sb.ToString();
		}
	}
}

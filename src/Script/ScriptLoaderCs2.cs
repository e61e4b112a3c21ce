namespace DalraDor.Script
{
	/// <summary>
	/// Cuts CS2 scene text: "*NAME" opens the header block "NAME.0" and its body is cut into
	/// pages "NAME.1", "NAME.2", ..., each ending after a run of message lines, where the
	/// player waits for a click.
	/// </summary>
	public class ScriptLoaderCs2 : ScriptLoader
	{
		private string pageName;
		private bool lastMessage;
		private bool header;

		protected override void OpenBlock(string name, string rest)
		{
			base.OpenBlock(name, rest);
			this.pageName = name;
			this.lastMessage = false;
			this.header = true;
		}

		protected override void AddLine(string line, int sourceLine)
		{
			bool message = this.flow.IsMessageText(line);
			if (this.header || (this.lastMessage && !message))
			{
				this.currentBlock = this.NewBlock(this.pageName);
				this.header = false;
			}
			this.lastMessage = message;
			base.AddLine(line, sourceLine);
		}
	}
}

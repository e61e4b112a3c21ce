namespace DalraDor.File
{
	/// <summary>
	/// A parsed script command that the command queue hands to the player; End marks the end of
	/// a queued script.
	/// </summary>
	public class CommandModel
	{
		public static readonly CommandModel End = new CommandModel();

		public virtual void Play()
		{
		}

		/// <summary>
		/// Splits a cache name "TAG:file" into its file tag and file name; the tag is null when
		/// the name has none.
		/// </summary>
		public static (string, string) SplitFileName(string name)
		{
			int colon = name.IndexOf(':');
			if (colon < 0)
			{
				return (null, name);
			}
			return (name.Substring(0, colon), name.Substring(colon + 1));
		}
	}
}

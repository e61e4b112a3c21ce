using System.Collections.Generic;

namespace DalraDor.Script
{
	/// <summary>
	/// Reads the text of a script file by file tag and name; null when it cannot.
	/// </summary>
	public abstract class TextLoader
	{
		public abstract string Load(string tagName, string fileName);

		/// <summary>
		/// The names of the files under a tag, for the label list; a loader that cannot list
		/// files lists none.
		/// </summary>
		public virtual IEnumerable<string> GetFileNames(string tagName)
		{
			return new string[0];
		}
	}
}

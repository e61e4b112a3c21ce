namespace DalraDor.File
{
	/// <summary>
	/// FileManager: the .atx images.
	/// </summary>
	public partial class FileManager
	{
		/// <summary>
		/// The image "base" of the tag's folder: "base.atx" with its textures, else "base.png";
		/// null when it is not found.
		/// </summary>
		public AtxImage ReadAtxImage(string tagName, string baseName, bool markNonReadable)
		{
			return AtxImage.Read(baseName, name => ReadBytes(tagName, name), markNonReadable);
		}
	}
}

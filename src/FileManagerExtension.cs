using DalraDor.File;

namespace DalraDor
{
	/// <summary>
	/// FileManager の .atx 読み込み
	/// </summary>
	public static class FileManagerExtension
	{
		/// <summary>
		/// The image "base" of the tag's folder: "base.atx" with its textures, else "base.png";
		/// null when it is not found.
		/// </summary>
		public static AtxImage ReadAtxImage(this FileManager fileManager, string tagName, string baseName, bool markNonReadable)
		{
			return AtxImage.Read(baseName, name => fileManager.ReadBytes(tagName, name), markNonReadable);
		}
	}
}

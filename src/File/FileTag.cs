namespace DalraDor.File
{
    /// <summary>
    /// Reads text files of one tag, from a sub-folder of the tag's folder ("" for the folder
    /// itself).
    /// </summary>
    public class FileTag
    {
        public string TagName { get; private set; }

        public string SubFolder { get; private set; }

        public FileTag(string tagName, string subFolder)
        {
            TagName = tagName;
            SubFolder = subFolder;
        }

        /// <summary>
        /// The file as text, or null when it is not found.
        /// </summary>
        public string ReadFile(string fileName)
        {
            string name = string.IsNullOrEmpty(SubFolder) ? fileName : SubFolder + "/" + fileName;
            return SingletonClass<FileManager>.Instance.ReadString(TagName, name);
        }
    }
}

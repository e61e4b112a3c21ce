namespace DalraDor.File
{
    /// <summary>
    /// The cache of the IMAGE tag. Its names are image base names, which
    /// FileManager.GetAtxBaseNames gives for a dif name.
    /// </summary>
    public class AtxFileCache : FileCache
    {
        public AtxFileCache(string tagName) : base(tagName)
        {
        }
    }
}

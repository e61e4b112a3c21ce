namespace DalraDor.File
{
    /// <summary>
    /// What a file cache knows of one cached file.
    /// </summary>
    public class CacheFileInfo
    {
        public string Name { get; private set; }

        public int Size { get; private set; }

        public CacheFileInfo(string name, int size)
        {
            Name = name;
            Size = size;
        }
    }
}

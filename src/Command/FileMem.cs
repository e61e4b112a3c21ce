namespace DalraDor.Command
{
    /// <summary>
    /// A file read into memory by a file cache.
    /// </summary>
    public class FileMem
    {
        public string Name { get; private set; }

        public byte[] Data { get; private set; }

        public FileMem(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }
    }
}

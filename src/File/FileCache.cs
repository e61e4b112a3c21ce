using System.Collections.Generic;
using DalraDor.Command;

namespace DalraDor.File
{
    /// <summary>
    /// Keeps the files of one tag in memory between Open and Close.
    /// </summary>
    public class FileCache
    {
        public string TagName { get; private set; }

        Dictionary<string, FileMem> files = new Dictionary<string, FileMem>();

        public FileCache(string tagName)
        {
            TagName = tagName;
        }

        /// <summary>
        /// Reads each file that is not cached yet. Returns the last file, or null as soon as one
        /// cannot be read.
        /// </summary>
        public FileMem Open(string[] fileNames)
        {
            FileMem fileMem = null;
            foreach (string name in fileNames)
            {
                if (!files.TryGetValue(name, out fileMem))
                {
                    fileMem = ReadFile(name);
                    if (fileMem == null)
                    {
                        return null;
                    }
                    files[name] = fileMem;
                }
            }
            return fileMem;
        }

        /// <summary>
        /// Drops the file from the cache.
        /// </summary>
        public void Close(string fileName)
        {
            files.Remove(fileName);
        }

        /// <summary>
        /// The cached file, or null.
        /// </summary>
        public FileMem Read(string fileName)
        {
            FileMem fileMem;
            files.TryGetValue(fileName, out fileMem);
            return fileMem;
        }

        /// <summary>
        /// The cached file's name and size, or null.
        /// </summary>
        public CacheFileInfo ReadInfo(string fileName)
        {
            FileMem fileMem = Read(fileName);
            if (fileMem == null)
            {
                return null;
            }
            return new CacheFileInfo(fileMem.Name, fileMem.Data.Length);
        }

        FileMem ReadFile(string fileName)
        {
            byte[] data = SingletonClass<FileManager>.Instance.ReadBytes(TagName, fileName);
            return data == null ? null : new FileMem(fileName, data);
        }
    }
}

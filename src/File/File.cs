using System;
using System.IO;
using System.Text;

namespace DalraDor.File
{
    /// <summary>
    /// A data file found by PackageManager.
    /// </summary>
    public class File : IDisposable
    {
        /// <summary>
        /// The file's place on disk.
        /// </summary>
        public string FullPath { get; private set; }

        public File(string fullPath)
        {
            FullPath = fullPath;
        }

        /// <summary>
        /// The whole file, or null when it cannot be read.
        /// </summary>
        public byte[] ReadBytes()
        {
            try
            {
                return System.IO.File.ReadAllBytes(FullPath);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// The file as UTF-8 text, or null when it cannot be read.
        /// </summary>
        public string ReadString()
        {
            byte[] bytes = ReadBytes();
            if (bytes == null)
            {
                return null;
            }
            // Decoding through a reader drops a leading byte order mark.
            using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Nothing is held open between reads; this ends the callers' using blocks.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

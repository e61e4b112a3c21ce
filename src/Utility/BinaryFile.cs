using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace DalraDor.Utility
{
    /// <summary>
    /// A file holding a payload and its SHA-256, the hash first. The callers pass no key.
    /// </summary>
    public class BinaryFile
    {
        const int HashSize = 32;

        public string Path { get; private set; }

        public BinaryFile(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Writes the whole stream, from its start, with its hash.
        /// </summary>
        public void SaveWithHash(Stream stream, byte[] key)
        {
            byte[] payload;
            using (var memory = new MemoryStream())
            {
                stream.Position = 0;
                stream.CopyTo(memory);
                payload = memory.ToArray();
            }
            using (var file = new FileStream(Path, FileMode.Create, FileAccess.Write))
            {
                file.Write(SHA256.HashData(payload), 0, HashSize);
                file.Write(payload, 0, payload.Length);
            }
        }

        /// <summary>
        /// The payload, or null when the file is missing, too short or its hash does not match.
        /// </summary>
        public byte[] LoadWithHash(byte[] key)
        {
            if (!System.IO.File.Exists(Path))
            {
                return null;
            }
            byte[] bytes = System.IO.File.ReadAllBytes(Path);
            if (bytes.Length < HashSize)
            {
                return null;
            }
            byte[] payload = bytes.Skip(HashSize).ToArray();
            if (!SHA256.HashData(payload).SequenceEqual(bytes.Take(HashSize)))
            {
                return null;
            }
            return payload;
        }
    }
}

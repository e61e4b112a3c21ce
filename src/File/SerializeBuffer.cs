/*
 * Packs bytes, ints, floats and byte or float arrays into a memory stream with a BinaryWriter, and
 * reads them back with a BinaryReader. No type marker is stored, so reads must follow the writes
 * in exactly the same order and types. The empty constructor makes a buffer for writing and the
 * byte-array constructor makes one for reading; only one of writer and reader is ever set, so
 * ToArray needs a buffer made for writing.
 */
using System;
using System.IO;

namespace DalraDor.File
{
    /// <summary>
    /// Values written and read back in the same order through a BinaryWriter/BinaryReader.
    /// Arrays carry their length first.
    /// </summary>
    public class SerializeBuffer
    {
        MemoryStream stream;
        BinaryWriter writer;
        BinaryReader reader;

        /// <summary>
        /// An empty buffer to write to.
        /// </summary>
        public SerializeBuffer()
        {
            stream = new MemoryStream();
            writer = new BinaryWriter(stream);
        }

        /// <summary>
        /// A buffer that reads data from the start.
        /// </summary>
        public SerializeBuffer(byte[] data)
        {
            stream = new MemoryStream(data);
            reader = new BinaryReader(stream);
        }

        /// <summary>
        /// What has been written.
        /// </summary>
        public byte[] ToArray()
        {
            // Pushes any data the writer still holds into the stream before the stream's bytes are
            // copied.
            writer.Flush();
            return stream.ToArray();
        }

        public void Write<T>(T value)
        {
            switch (value)
            {
                case byte v: writer.Write(v); break;
                case int v: writer.Write(v); break;
                case float v: writer.Write(v); break;
                case byte[] v:
                    // The length comes first, so a 3-byte array is stored as the int 3 (4 bytes)
                    // and then the 3 bytes, 7 bytes in all.
                    writer.Write(v.Length);
                    writer.Write(v);
                    break;
                case float[] v:
                    writer.Write(v.Length);
                    foreach (float f in v) writer.Write(f);
                    break;
                default:
                    throw new NotSupportedException("SerializeBuffer cannot write " + typeof(T).Name);
            }
        }

        public T Read<T>()
        {
            object value;
            Type type = typeof(T);
            if (type == typeof(byte)) value = reader.ReadByte();
            else if (type == typeof(int)) value = reader.ReadInt32();
            else if (type == typeof(float)) value = reader.ReadSingle();
            else if (type == typeof(byte[])) value = reader.ReadBytes(reader.ReadInt32());
            else if (type == typeof(float[]))
            {
                // Reads the int length written by Write, then that many floats.
                var array = new float[reader.ReadInt32()];
                for (int i = 0; i < array.Length; i++) array[i] = reader.ReadSingle();
                value = array;
            }
            else
            {
                throw new NotSupportedException("SerializeBuffer cannot read " + type.Name);
            }
            // The boxed value is unboxed to T; the type checks above make sure it matches.
            return (T)value;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ProtoBuf;
using ProtoBuf.Meta;

namespace DalraDor.File
{
    /// <summary>
    /// Named byte arrays that hold one object's saved state, stored as a protobuf-net
    /// Dictionary&lt;string, byte[]&gt;. The keys an object packs (ISaveData.GetSavePackKeys) are
    /// stored together in one entry, values only, in the order of the keys.
    /// </summary>
    public class SaveBuffer
    {
        /// <summary>
        /// The key of the entry that holds the packed values.
        /// </summary>
        const string PackEntryKey = "";

        public Dictionary<string, byte[]> DataBuffer { get; private set; } = new Dictionary<string, byte[]>();

        List<string> packKeys = new List<string>();

        /// <summary>
        /// Set by OnSaveDataProcess: the objects then note each key and error.
        /// </summary>
        public bool isDebug { get; private set; }

        public List<string> Errors { get; private set; } = new List<string>();

        public bool IsError => Errors.Count > 0;

        /// <summary>
        /// The entry, or null when there is none. Storing null removes the entry.
        /// </summary>
        public byte[] this[string key]
        {
            get
            {
                byte[] data;
                DataBuffer.TryGetValue(key, out data);
                return data;
            }
            set
            {
                if (value == null)
                {
                    DataBuffer.Remove(key);
                }
                else
                {
                    DataBuffer[key] = value;
                }
            }
        }

        //--------------------------------------------------------------------------------------
        // Serialization
        //--------------------------------------------------------------------------------------
        public byte[] ToByteArray()
        {
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, DataBuffer);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Null when data is null or cannot be read.
        /// </summary>
        public static SaveBuffer FromByteArray(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            try
            {
                using (var stream = new MemoryStream(data))
                {
                    var buffer = new SaveBuffer();
                    buffer.DataBuffer = Serializer.Deserialize<Dictionary<string, byte[]>>(stream) ?? new Dictionary<string, byte[]>();
                    return buffer;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A protobuf-net payload of any [ProtoContract] object.
        /// </summary>
        public static byte[] ObjectToByteArray(object obj)
        {
            using (var stream = new MemoryStream())
            {
                RuntimeTypeModel.Default.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public static T ObjectFromByteArray<T>(byte[] data)
        {
            if (data == null)
            {
                return default(T);
            }
            using (var stream = new MemoryStream(data))
            {
                return Serializer.Deserialize<T>(stream);
            }
        }

        //--------------------------------------------------------------------------------------
        // Values
        //--------------------------------------------------------------------------------------
        public void SetInt(string key, int value)
        {
            this[key] = BitConverter.GetBytes(value);
        }

        /// <summary>
        /// 0 when the entry is missing.
        /// </summary>
        public int GetInt(string key)
        {
            int value;
            TryGetInt(key, out value);
            return value;
        }

        public bool TryGetInt(string key, out int value)
        {
            byte[] data = this[key];
            value = data == null ? 0 : BitConverter.ToInt32(data, 0);
            return data != null;
        }

        public void SetFloat(string key, float value)
        {
            this[key] = BitConverter.GetBytes(value);
        }

        public float GetFloat(string key)
        {
            byte[] data = this[key];
            return data == null ? 0.0f : BitConverter.ToSingle(data, 0);
        }

        public void SetBool(string key, bool value)
        {
            this[key] = BitConverter.GetBytes(value);
        }

        public bool GetBool(string key)
        {
            byte[] data = this[key];
            return data != null && BitConverter.ToBoolean(data, 0);
        }

        /// <summary>
        /// UTF-8; a null string stores no entry.
        /// </summary>
        public void SetString(string key, string value)
        {
            this[key] = value == null ? null : Encoding.UTF8.GetBytes(value);
        }

        public string GetString(string key)
        {
            byte[] data = this[key];
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        public void SetIntArray(string key, int[] value)
        {
            byte[] data = new byte[value.Length * sizeof(int)];
            Buffer.BlockCopy(value, 0, data, 0, data.Length);
            this[key] = data;
        }

        public int[] GetIntArray(string key)
        {
            byte[] data = this[key];
            if (data == null)
            {
                return null;
            }
            int[] value = new int[data.Length / sizeof(int)];
            Buffer.BlockCopy(data, 0, value, 0, value.Length * sizeof(int));
            return value;
        }

        //--------------------------------------------------------------------------------------
        // Packing
        //--------------------------------------------------------------------------------------
        /// <summary>
        /// Names the keys of the packed entry, in order, for Unpack.
        /// </summary>
        public void AddPackKeys(IEnumerable<string> keys)
        {
            if (keys != null)
            {
                packKeys.AddRange(keys);
            }
        }

        /// <summary>
        /// Stores the entries of the pack keys in the packed entry, each as its length (-1 when
        /// missing) and its bytes.
        /// </summary>
        void Pack()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                foreach (string key in packKeys)
                {
                    byte[] data = this[key];
                    writer.Write(data == null ? -1 : data.Length);
                    if (data != null)
                    {
                        writer.Write(data);
                    }
                    DataBuffer.Remove(key);
                }
                writer.Flush();
                this[PackEntryKey] = stream.ToArray();
            }
        }

        /// <summary>
        /// Moves the values of the packed entry back to entries named by the pack keys. A buffer
        /// with no packed entry stays as it is.
        /// </summary>
        public void Unpack()
        {
            byte[] pack = this[PackEntryKey];
            if (pack == null)
            {
                return;
            }
            DataBuffer.Remove(PackEntryKey);
            using (var reader = new BinaryReader(new MemoryStream(pack)))
            {
                foreach (string key in packKeys)
                {
                    if (reader.BaseStream.Position >= pack.Length)
                    {
                        AddError($"{key} : missing from the pack");
                        break;
                    }
                    int length = reader.ReadInt32();
                    if (length >= 0)
                    {
                        DataBuffer[key] = reader.ReadBytes(length);
                    }
                }
            }
        }

        //--------------------------------------------------------------------------------------
        // Objects
        //--------------------------------------------------------------------------------------
        /// <summary>
        /// Fills the buffer with the object's state and packs its pack keys.
        /// </summary>
        public void OnSaveDataProcess(ISaveData data, bool isDebug = false)
        {
            this.isDebug = isDebug;
            data.OnSaveData(this);
            List<string> keys = data.GetSavePackKeys();
            if (keys != null)
            {
                AddPackKeys(keys);
                Pack();
            }
        }

        /// <summary>
        /// Unpacks the object's pack keys, loads the object and lets it apply what it loaded.
        /// </summary>
        public bool OnLoadDataProcess(ISaveData data)
        {
            AddPackKeys(data.GetSavePackKeys());
            Unpack();
            bool result = data.OnLoadData(this);
            return data.OnAfterLoad() && result;
        }

        public void OnDebugDataProcess(ISaveData data, SaveDebugText text)
        {
            AddPackKeys(data.GetSavePackKeys());
            Unpack();
            data.OnDebugData(this, text);
        }

        //--------------------------------------------------------------------------------------
        // Errors
        //--------------------------------------------------------------------------------------
        public void AddError(string message)
        {
            Errors.Add(message);
        }

        /// <summary>
        /// Adds another buffer's errors one level in.
        /// </summary>
        public void AddErrorWithIndent(List<string> errors)
        {
            foreach (string message in errors)
            {
                Errors.Add("  " + message);
            }
        }

        /// <summary>
        /// In debug mode, notes the key that the next errors belong to.
        /// </summary>
        public void DebugKey(string key)
        {
            if (isDebug)
            {
                AddError($"[{key}]");
            }
        }

        /// <summary>
        /// In debug mode, takes over the errors of a buffer loaded from this one.
        /// </summary>
        public void DebugError(SaveBuffer buffer)
        {
            if (isDebug && buffer.IsError)
            {
                AddErrorWithIndent(buffer.Errors);
            }
        }
    }
}

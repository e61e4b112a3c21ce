using System.Collections.Generic;

namespace DalraDor.File
{
    /// <summary>
    /// The registries of saved objects, one per save kind: game data is kept in the save file,
    /// step data at each label change. Each object is saved under its name in its own SaveBuffer.
    /// </summary>
    public class SaveLoadManager : SingletonClass<SaveLoadManager>
    {
        public static readonly string strSaveTypeGame = "game";
        public static readonly string strSaveTypeStep = "step";

        Dictionary<string, List<KeyValuePair<string, ISaveData>>> saveObjects = new Dictionary<string, List<KeyValuePair<string, ISaveData>>>();

        /// <summary>
        /// Registers the object under the name; a name registered again is replaced.
        /// </summary>
        public void AddSaveObject(string saveType, string name, ISaveData saveObject)
        {
            List<KeyValuePair<string, ISaveData>> list;
            if (!saveObjects.TryGetValue(saveType, out list))
            {
                list = new List<KeyValuePair<string, ISaveData>>();
                saveObjects[saveType] = list;
            }
            list.RemoveAll(pair => pair.Key == name);
            list.Add(new KeyValuePair<string, ISaveData>(name, saveObject));
        }

        List<KeyValuePair<string, ISaveData>> GetSaveObjects(string saveType)
        {
            List<KeyValuePair<string, ISaveData>> list;
            saveObjects.TryGetValue(saveType, out list);
            return list ?? new List<KeyValuePair<string, ISaveData>>();
        }

        /// <summary>
        /// The state of every object of the kind.
        /// </summary>
        public byte[] GetSaveData(string saveType)
        {
            var saveBuffer = new SaveBuffer();
            foreach (var pair in GetSaveObjects(saveType))
            {
                var buffer = new SaveBuffer();
                buffer.OnSaveDataProcess(pair.Value);
                saveBuffer[pair.Key] = buffer.ToByteArray();
            }
            return saveBuffer.ToByteArray();
        }

        /// <summary>
        /// Loads every object of the kind, in the order they were registered. False when the data
        /// cannot be read or an object is missing from it or fails to load; the other objects
        /// are still loaded.
        /// </summary>
        public bool Load(string saveType, byte[] data)
        {
            SaveBuffer saveBuffer = SaveBuffer.FromByteArray(data);
            if (saveBuffer == null)
            {
                return false;
            }
            bool result = true;
            foreach (var pair in GetSaveObjects(saveType))
            {
                SaveBuffer buffer = SaveBuffer.FromByteArray(saveBuffer[pair.Key]);
                if (buffer == null)
                {
                    result = false;
                    continue;
                }
                result &= buffer.OnLoadDataProcess(pair.Value);
            }
            return result;
        }
    }
}

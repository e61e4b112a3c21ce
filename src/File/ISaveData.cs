using System.Collections.Generic;

namespace DalraDor.File
{
    /// <summary>
    /// An object whose state goes into a SaveBuffer.
    /// </summary>
    public interface ISaveData
    {
        void OnSaveData(SaveBuffer saveBuffer);

        bool OnLoadData(SaveBuffer saveBuffer);

        void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text);

        /// <summary>
        /// Every key OnSaveData writes, packed into one entry in this order; null keeps each key
        /// as its own entry.
        /// </summary>
        List<string> GetSavePackKeys();

        /// <summary>
        /// Runs after OnLoadData, to apply what was loaded.
        /// </summary>
        bool OnAfterLoad();
    }
}

/*
 * Holds the save location and the thumbnail and save-slot numbers read from the package JSON.
 * After loading, an empty SavePath becomes Unity's persistentDataPath, so ConfigData always has a
 * path to expand.
 */
using UnityEngine;

namespace DalraDor.Config
{
	public class SaveConfig : ISerializationCallbackReceiver
	{
        /// <summary>
        /// セーブパス
        /// </summary>
        [SerializeField]
		public string SavePath;
		public int ThumbnailWidth;
		public int ThumbnailHeight;
		public int QuickSaveNo;
		public int QuickSaveCount;
		public int AutoSaveNo;
		public int AutoSaveCount;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			if( string.IsNullOrEmpty(SavePath) )
			{
				SavePath = Application.persistentDataPath;
			}
		}

		public void Default()
		{
			ThumbnailWidth = 640;
			ThumbnailHeight = 360;
		}
	}
}

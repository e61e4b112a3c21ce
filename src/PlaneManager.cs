using System.Collections.Generic;
using DalraDor.File;

namespace DalraDor
{
	/// <summary>
	/// プレーンの管理 ("pl N"): each plane is saved in its own buffer under its key.
	/// </summary>
	public class PlaneManager : KeyManager<PlaneManager, CsPlaneBase>, ISaveData
	{
		public string GetKeyString(int index)
		{
			if (index < 0)
			{
				return "pl ";
			}
			return string.Format("pl {0}", index);
		}

		public void OnSaveData(SaveBuffer saveBuffer)
		{
			foreach (var key in Keys)
			{
				var buffer = new SaveBuffer();
				buffer.OnSaveDataProcess(this[key], false);
				saveBuffer[key] = buffer.ToByteArray();
			}
		}

		public bool OnLoadData(SaveBuffer saveBuffer)
		{
			bool result = true;
			foreach (var key in Keys)
			{
				var buffer = SaveBuffer.FromByteArray(saveBuffer[key]);
				if (buffer != null)
				{
					result &= buffer.OnLoadDataProcess(this[key]);
				}
			}
			return result;
		}

		public void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			var keys = new List<string>(Keys);
			keys.Sort();
			text.Add("[PlaneManager]");
			foreach (var key in keys)
			{
				var buffer = SaveBuffer.FromByteArray(saveBuffer[key]);
				if (buffer != null)
				{
					text.Add(key + ":");
					buffer.OnDebugDataProcess(this[key], text);
				}
			}
		}

		public List<string> GetSavePackKeys()
		{
			return null;
		}

		public bool OnAfterLoad()
		{
			bool result = true;
			foreach (var plane in Values)
			{
				result &= plane.OnAfterLoad();
			}
			return result;
		}
	}
}

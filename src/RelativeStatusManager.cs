using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor
{
	/// <summary>
	/// 相対ステータスの管理: each entry is saved in its own buffer under its key.
	/// </summary>
	public class RelativeStatusManager : KeyManager<RelativeStatusManager, RelativeStatus>, ISaveData
	{
		private Dictionary<string, CommonVisualStatus> statusBuffer = null;

		public string GetKeyString(int index)
		{
			if (index < 0)
			{
				return "cam ";
			}
			return string.Format("cam {0}", index);
		}

		public void Update()
		{
			foreach (var pair in objectList)
			{
				pair.Value.Update(Time.deltaTime);
			}
		}

		public void PushStatus()
		{
			statusBuffer = new Dictionary<string, CommonVisualStatus>();
			foreach (var pair in objectList)
			{
				var copy = new CommonVisualStatus();
				copy.Copy(pair.Value.VisualStatusSet.Now);
				statusBuffer[pair.Key] = copy;
			}
		}

		public void PopStatus()
		{
			if (statusBuffer == null)
			{
				return;
			}
			foreach (var pair in objectList)
			{
				if (statusBuffer.TryGetValue(pair.Key, out var copy))
				{
					var now = pair.Value.VisualStatusSet.Now;
					now.Copy(copy);
					now.SetUpdate();
				}
			}
			statusBuffer = null;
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
			text.Add("[RelativeStatusManager]");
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
			return true;
		}
	}
}

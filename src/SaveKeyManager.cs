/*
 * Saves and restores a keyed set of layers, each in its own nested save buffer, and lets their
 * current visual statuses be set aside and put back. PushStatus snapshots every entry; a later
 * PopStatus copies the snapshots back once and drops them. Loading walks the present keys, so
 * entries must exist before OnLoadData.
 */
using System.Collections.Generic;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor
{
	/// <summary>
	/// A KeyManager of layers: each entry is saved in its own buffer under its key (only the keys
	/// registered when loading are loaded), and their statuses can be put aside and restored.
	/// </summary>
	public abstract class SaveKeyManager<TManager, T> : KeyManager<TManager, T>, ISaveData
		where TManager : SaveKeyManager<TManager, T>, new()
		where T : CsLayerBase
	{
		private Dictionary<string, CommonVisualStatus> statusBuffer = null;

		public void PushStatus()
		{
			// Each push replaces the earlier snapshot, so only the latest one can be popped.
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
				// Entries added after the push have no snapshot and are left as they are.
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
					// A failed key makes the result false, but the remaining keys still load.
					result &= buffer.OnLoadDataProcess(this[key]);
				}
			}
			return result;
		}

		public void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			var keys = new List<string>(Keys);
			// Sorted so the debug text lists the keys in a fixed order.
			keys.Sort();
			text.Add("[" + typeof(TManager).Name + "]");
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

		public virtual bool OnAfterLoad()
		{
			return true;
		}
	}
}

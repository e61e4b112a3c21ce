using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor
{
	/// <summary>
	/// 相対ステータス: a status with motions whose position, rotation and scale are added to the
	/// layers linked to it (the world camera of a scene).
	/// </summary>
	public class RelativeStatus : CsObject
	{
		private const string strStatus = "status";

		public string KeyName { get; private set; }
		public CommonVisualStatusSet VisualStatusSet { get; } = new CommonVisualStatusSet();

		public RelativeStatus(string keyName)
		{
			KeyName = keyName;
			VisualStatusSet.Name = keyName;
			VisualStatusSet.Now.IsDisplay = true;
			MotionPlayer.TargetStatusSet = VisualStatusSet;
		}

		public override bool SetMotion(string[] param)
		{
			return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
		}

		public override bool InsertTopMotion(string[] param)
		{
			return MotionPlayer.InsertTopPlaneMotion(VisualStatusSet, param);
		}

		public void Update(float deltaTime)
		{
			UpdateMotion(deltaTime);
			VisualStatusSet.Update();
		}

		public void ClearStatus()
		{
			ClearMotion();
			VisualStatusSet.Clear();
			VisualStatusSet.Now.IsDisplay = true;
		}

		public override void OnSaveData(SaveBuffer saveBuffer)
		{
			base.OnSaveData(saveBuffer);
			var buffer = new SaveBuffer();
			buffer.OnSaveDataProcess(VisualStatusSet, false);
			saveBuffer[strStatus] = buffer.ToByteArray();
		}

		public override bool OnLoadData(SaveBuffer saveBuffer)
		{
			bool result = base.OnLoadData(saveBuffer);
			var buffer = SaveBuffer.FromByteArray(saveBuffer[strStatus]);
			if (buffer != null)
			{
				result &= buffer.OnLoadDataProcess(VisualStatusSet);
			}
			return result;
		}

		public override List<string> GetSavePackKeys()
		{
			var keys = base.GetSavePackKeys();
			keys.Add(strStatus);
			return keys;
		}
	}
}

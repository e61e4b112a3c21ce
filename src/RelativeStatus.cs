namespace DalraDor
{
	/// <summary>
	/// 相対ステータス: a status with motions whose position, rotation and scale are added to the
	/// layers linked to it (the world camera of a scene). It is saved as a layer is.
	/// </summary>
	public class RelativeStatus : CsLayerBase
	{
		public RelativeStatus(string keyName)
		{
			KeyName = keyName;
			VisualStatusSet.Name = keyName;
			VisualStatusSet.Now.IsDisplay = true;
		}

		public override bool SetMotion(string[] param)
		{
			return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
		}

		public override bool InsertTopMotion(string[] param)
		{
			return MotionPlayer.InsertTopPlaneMotion(VisualStatusSet, param);
		}

		public override void ClearStatus()
		{
			ClearMotion();
			base.ClearStatus();
			VisualStatusSet.Now.IsDisplay = true;
		}
	}
}

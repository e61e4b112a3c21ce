namespace DalraDor
{
	/// <summary>
	/// プレーンの管理 ("pl N"): each plane is saved in its own buffer under its key.
	/// </summary>
	public class PlaneManager : SaveKeyManager<PlaneManager, CsPlaneBase>
	{
		public string GetKeyString(int index)
		{
			if (index < 0)
			{
				return "pl ";
			}
			return string.Format("pl {0}", index);
		}

		/// <summary>
		/// Has every VRAM plane draw its area again.
		/// </summary>
		public void Invalidate()
		{
			foreach (CsPlaneBase plane in Values)
			{
				(plane as CsPlane)?.Invalidate();
			}
		}

		public override bool OnAfterLoad()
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

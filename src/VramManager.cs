namespace DalraDor
{
	/// <summary>
	/// VRAMの管理
	/// </summary>
	public class VramManager : KeyManager<VramManager, CsVram>
	{
		/// <summary>
		/// The VRAM a plane is drawn into when none is given: the current one of the system data.
		/// </summary>
		public CsVram GetDefault(CsPlane plane)
		{
			return SingletonClass<SystemData>.Instance.CurrentVram;
		}

		public void Update()
		{
			foreach (var vram in Values)
			{
				vram.Update();
			}
		}
	}
}


namespace DalraDor.Script
{
	/// <summary>
	/// VRAMの管理
	/// </summary>
	public class VramManager : KeyManager<VramManager, CsVram>
	{
		public const string strDefault = "game";

		/// <summary>
		/// The VRAM a plane is drawn into when none is given: the game VRAM.
		/// </summary>
		public CsVram GetDefault(CsPlaneBase plane)
		{
			return this[strDefault];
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

using UnityEngine;

namespace DalraDor.Script
{
	/// <summary>
	/// The GameObject of a VRAM: the planes drawn into it hang under it.
	/// </summary>
	public class VramGameObject : MonoBehaviour
	{
		public CsVram OwnerVram { get; private set; }

		public void Initialize(CsVram vram)
		{
			OwnerVram = vram;
			name = "VRAM : " + vram.KeyName;
		}
	}
}

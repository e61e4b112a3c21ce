namespace DalraDor
{
	/// <summary>
	/// 相対ステータスの管理: each entry is saved in its own buffer under its key.
	/// </summary>
	public class RelativeStatusManager : SaveKeyManager<RelativeStatusManager, RelativeStatus>
	{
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
				pair.Value.Update();
			}
		}
	}
}

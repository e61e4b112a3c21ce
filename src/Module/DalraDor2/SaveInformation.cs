using System.IO;
using DalraDor.Config;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// Where the quick saves go: SaveConfig gives the first slot and the count, and the quick
	/// saves go round them; the current indexes are kept in the global save.
	/// </summary>
	public class SaveInformation
	{
		public int currentQuickIndex { get; private set; }

		public int currentAutoIndex { get; private set; }

		private SaveConfig Config
		{
			get { return SingletonClass<ConfigData>.Instance.SaveInfo; }
		}

		/// <summary>
		/// The slot the next quick save writes.
		/// </summary>
		public int nextQuickNo
		{
			get { return this.Config.QuickSaveNo + this.currentQuickIndex; }
		}

		public void IncrementQuickNo()
		{
			this.currentQuickIndex = (this.currentQuickIndex + 1) % System.Math.Max(1, this.Config.QuickSaveCount);
		}

		/// <summary>
		/// The quick save slot written last; -1 when there is none.
		/// </summary>
		public int NewestQuickSaveNo()
		{
			return ModuleDalraDor2.DalraDor2.SaveManager.GetNewestSaveFileNo(this.Config.QuickSaveNo, this.Config.QuickSaveNo + this.Config.QuickSaveCount - 1);
		}

		public void SetCurrentIndex(int quickIndex, int autoIndex)
		{
			this.currentQuickIndex = quickIndex;
			this.currentAutoIndex = autoIndex;
		}

		/// <summary>
		/// The save folder with its separator, as SaveManagerCS2 joins file names to it.
		/// </summary>
		public static string GetSaveFolderPath()
		{
			string folder = SingletonClass<ConfigData>.Instance.SaveFolder;
			return folder.EndsWith("/") || folder.EndsWith("\\") ? folder : folder + Path.DirectorySeparatorChar;
		}
	}
}

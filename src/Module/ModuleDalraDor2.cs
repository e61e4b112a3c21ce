using DalraDor.Module.DalraDor2;
using DalraDor.Module.Setting;
using DalraDor.Script;

namespace DalraDor.Module
{
	/// <summary>
	/// The CS2 scene module: runs scene files as TaskCs2Scene tasks and keeps the scene's save
	/// data. Its static DalraDor2 is what the scene code reaches.
	/// </summary>
	public class ModuleDalraDor2 : ModuleBase
	{
		/// <summary>
		/// Registers the scene task with the "DalraDorScene" script model, whose labels the
		/// develop tool selects from, reads vram.xml and the global save.
		/// </summary>
		public override void Initialize()
		{
			DalraDor2.ScriptModelScene.TaskModel = new TaskCs2Scene();
			SingletonMonoBehaviour<global::DalraDor.DalraDor>.Instance.SetSelectScriptModel(DalraDor2.ScriptModelScene);
			DalraDor2.vramInfo = new VramInfo();
			DalraDor2.saveInformation = new SaveInformation();
			DalraDor2.SaveManager = new SaveManagerCS2();
			DalraDor2.SaveManager.SaveFolderPath = SaveInformation.GetSaveFolderPath();
			DalraDor2.SaveManager.LoadGlobal();
		}

		public bool LoadData(int no)
		{
			return DalraDor2.LoadData(no);
		}

		public bool SaveData(int no)
		{
			return DalraDor2.SaveData(no);
		}

		public static class DalraDor2
		{
			/// <summary>
			/// The player of the scene file that runs; null when no scene runs.
			/// </summary>
			public static Cs2Player cs2Player { get; set; }

			public static SaveManagerCS2 SaveManager { get; internal set; }

			public static SaveInformation saveInformation { get; internal set; }

			public static VramInfo vramInfo { get; internal set; }

			public static ScriptModelCs2Scene ScriptModelScene
			{
				get { return SingletonClass<ScriptModelManager>.Instance["DalraDorScene"] as ScriptModelCs2Scene; }
			}

			/// <summary>
			/// Starts a task on a scene file at its first page (block 0 is the scene's header);
			/// the caller starts its player (StartScript). Null when the file cannot be read.
			/// </summary>
			public static ScriptTask LoadScene(string name)
			{
				ScriptTask task = ScriptModelScene.Load(name, true);
				if (task != null)
				{
					task.LabelBlocks.StepLabel(1);
				}
				return task;
			}

			public static bool SaveData(int no)
			{
				return SaveManager.Save(no);
			}

			/// <summary>
			/// Reads save no into the running engine: the scene task it holds is started again at
			/// its page.
			/// </summary>
			public static bool LoadData(int no)
			{
				return SaveManager.Load(no);
			}

			public static bool SaveGlobalData()
			{
				return SaveManager.SaveGlobal();
			}
		}
	}
}

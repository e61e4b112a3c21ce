using DalraDor.Module;
using DalraDor.Value;

namespace DalraDor.Script
{
	/// <summary>
	/// One running script: its blocks, its local variables (512 ints and 512 strings; the player
	/// puts them on top of the global set), its parent task and its exit code. ModuleManager updates it each frame
	/// until it sleeps, sets an exit code or ends. A script kind derives its task from this.
	/// </summary>
	public abstract class ScriptTask
	{
		public const int LocalVariableCount = 512;

		public ScriptModel ScriptModel { get; private set; }

		public LabelBlocks LabelBlocks { get; private set; }

		/// <summary>
		/// The script's file name; it also names the task.
		/// </summary>
		public string LabelName { get; private set; }

		public VariableSet Variable { get; private set; }

		public ScriptTask ParentScriptTask { get; private set; }

		/// <summary>
		/// -1 while the script runs.
		/// </summary>
		public int ExitCode { get; private set; } = -1;

		public bool IsSleep { get; private set; }

		public bool IsEnd { get; private set; }

		/// <summary>
		/// Where a loaded task goes back to: written when save data is read, used by OnAfterLoad.
		/// </summary>
		public string saveParentModelName;
		public string saveParentTaskName;
		public string saveCurrentLabel;
		public int saveCurrentLine;

		/// <summary>
		/// A new task of the same kind, for the script model to start.
		/// </summary>
		public abstract ScriptTask CreateTask();

		/// <summary>
		/// Called by the script model once the blocks are loaded and before the first update.
		/// </summary>
		internal void Start(ScriptModel scriptModel, string labelName, LabelBlocks labelBlocks)
		{
			this.ScriptModel = scriptModel;
			this.LabelName = labelName;
			this.LabelBlocks = labelBlocks;
			this.Variable = new VariableSet(LocalVariableCount, LocalVariableCount);
			this.Initialize();
		}

		protected virtual void Initialize()
		{
		}

		public virtual void OnUpdate(float deltaTime)
		{
		}

		/// <summary>
		/// Called by ModuleManager each frame.
		/// </summary>
		internal void Update(float deltaTime)
		{
			if (!this.IsSleep && !this.IsEnd && this.ExitCode == -1)
			{
				this.OnUpdate(deltaTime);
			}
		}

		public void SetExitCode(int exitCode)
		{
			this.ExitCode = exitCode;
		}

		public void SetParent(ScriptTask parent)
		{
			this.ParentScriptTask = parent;
		}

		public virtual void Sleep()
		{
			this.IsSleep = true;
		}

		public virtual void Resume()
		{
			this.IsSleep = false;
		}

		/// <summary>
		/// Moves to the next block.
		/// </summary>
		protected virtual bool PlayNextBlock()
		{
			return this.LabelBlocks.StepLabel(1);
		}

		/// <summary>
		/// Stops the task for good and takes it off ModuleManager and its script model.
		/// </summary>
		public virtual void EndTask()
		{
			this.IsEnd = true;
			SingletonClass<ModuleManager>.Instance.RemoveTask(this);
			if (this.ScriptModel != null)
			{
				this.ScriptModel.RemoveTask(this);
			}
		}

		/// <summary>
		/// Reads where the task goes back to from its save data; OnAfterLoad goes there.
		/// </summary>
		public virtual bool OnLoadData(global::DalraDor.File.SaveBuffer saveBuffer)
		{
			this.saveParentModelName = saveBuffer.GetString("parentModel");
			this.saveParentTaskName = saveBuffer.GetString("parentTask");
			this.saveCurrentLabel = saveBuffer.GetString("currentLabel");
			this.saveCurrentLine = saveBuffer.GetInt("currentLine");
			return true;
		}

		/// <summary>
		/// After every task of a save is read: links the saved parent and goes back to the saved
		/// block and line.
		/// </summary>
		public virtual bool OnAfterLoad()
		{
			if (!string.IsNullOrEmpty(this.saveParentModelName))
			{
				ScriptModel model = SingletonClass<ScriptModelManager>.Instance[this.saveParentModelName];
				this.SetParent(model != null ? model.FindTask(this.saveParentTaskName) : null);
			}
			if (this.LabelBlocks != null && this.LabelBlocks.SetCurrentBlock(this.saveCurrentLabel))
			{
				this.LabelBlocks.Seek(this.saveCurrentLine);
			}
			return true;
		}
	}
}

using System.Collections.Generic;
using DalraDor.Module;
using DalraDor.Wait;

namespace DalraDor.Script
{
	/// <summary>
	/// One kind of script: where its files are (file tag), how its text is cut into blocks
	/// (LoaderModel), its line rules (FlowModel), and the task that runs it. Load starts a task
	/// on a script file.
	/// </summary>
	public class ScriptModel
	{
		private readonly List<ScriptTask> tasks = new List<ScriptTask>();

		public ScriptModel(string name, string fileTag, ScriptLoader loaderModel)
		{
			this.Name = name;
			this.FileTag = fileTag;
			this.LoaderModel = loaderModel;
			this.LoaderModel.LabelManager = new LabelManager(this);
		}

		public string Name { get; private set; }

		public string FileTag { get; private set; }

		public ScriptLoader LoaderModel { get; private set; }

		public Flow FlowModel { get; private set; } = new Flow();

		public TextLoader TextLoader { get; set; }

		/// <summary>
		/// The task kind of this script model, set by the module that runs it.
		/// </summary>
		public ScriptTask TaskModel { get; set; }

		/// <summary>
		/// The faults of the last Load.
		/// </summary>
		public List<string> Errors { get; private set; } = new List<string>();

		/// <summary>
		/// Reads a script file (null when it cannot be read).
		/// </summary>
		public string ReadText(string fileName)
		{
			return this.TextLoader != null ? this.TextLoader.Load(this.FileTag, fileName) : null;
		}

		/// <summary>
		/// The blocks of a script file; null, with Errors, when it cannot be read or cut.
		/// </summary>
		public LabelBlocks LoadFromLabel(string fileName)
		{
			this.Errors.Clear();
			string text = this.ReadText(fileName);
			if (text == null)
			{
				this.Errors.Add($"{this.Name}: cannot read {fileName}");
				return null;
			}
			LabelBlocks labelBlocks = this.LoaderModel.Cut(text, this.Errors);
			return this.Errors.Count == 0 ? labelBlocks : null;
		}

		/// <summary>
		/// Starts a task on the blocks of a script file; run hands it to ModuleManager, which
		/// then updates it each frame. Null, with Errors, when the file cannot be read or cut.
		/// </summary>
		public ScriptTask Load(string fileName, bool run)
		{
			LabelBlocks labelBlocks = this.LoadFromLabel(fileName);
			if (labelBlocks != null && this.TaskModel == null)
			{
				this.Errors.Add($"{this.Name}: no task to run {fileName}");
			}
			if (labelBlocks == null || this.TaskModel == null)
			{
				return null;
			}
			ScriptTask task = this.TaskModel.CreateTask();
			this.tasks.Add(task);
			task.Start(this, fileName, labelBlocks);
			if (run)
			{
				SingletonClass<ModuleManager>.Instance.AddTask(task);
			}
			return task;
		}

		public ScriptTask FindTask(string labelName)
		{
			return this.tasks.Find(task => task.LabelName == labelName);
		}

		internal void RemoveTask(ScriptTask task)
		{
			this.tasks.Remove(task);
		}

		public virtual void Update(float deltaTime)
		{
			this.LoaderModel.LabelManager.Update();
		}
	}
}

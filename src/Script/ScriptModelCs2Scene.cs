using System.Collections.Generic;
using DalraDor.File;
using DalraDor.Module;

namespace DalraDor.Script
{
	/// <summary>
	/// The CS2 scene script model ("DalraDorScene"). As the game save's "scene" object it saves
	/// the running scene task, where it stands and the step data taken when its page began, and
	/// a load starts that scene task again there.
	/// </summary>
	public class ScriptModelCs2Scene : ScriptModel, ISaveData
	{
		/// <summary>
		/// The graphics, planes and sound as they stood when the current page began.
		/// </summary>
		public byte[] StepSaveData { get; private set; }

		private ScriptTask saveTask;
		private ScriptTask loadedTask;

		public ScriptModelCs2Scene(string name, string fileTag, ScriptLoader loaderModel) : base(name, fileTag, loaderModel)
		{
		}

		public void SetStepSaveData(byte[] data)
		{
			this.StepSaveData = data;
		}

		/// <summary>
		/// Takes the scene task that runs now as the one the save holds.
		/// </summary>
		public void BeforeSave()
		{
			var player = ModuleDalraDor2.DalraDor2.cs2Player;
			this.saveTask = player != null ? player.GetTask() : null;
		}

		public void AfterSave()
		{
			this.saveTask = null;
		}

		public void OnSaveData(SaveBuffer saveBuffer)
		{
			if (this.saveTask == null)
			{
				return;
			}
			ScriptTask parent = this.saveTask.ParentScriptTask;
			saveBuffer.SetString("scene", this.saveTask.LabelName);
			saveBuffer.SetString("parentModel", parent != null ? parent.ScriptModel.Name : "");
			saveBuffer.SetString("parentTask", parent != null ? parent.LabelName : "");
			saveBuffer.SetString("currentLabel", this.saveTask.LabelBlocks.CurrentBlockName);
			saveBuffer.SetInt("currentLine", 0);
			saveBuffer["step"] = this.StepSaveData;
		}

		/// <summary>
		/// Ends the scene task that runs and starts the saved one; false when it cannot be read.
		/// </summary>
		public bool OnLoadData(SaveBuffer saveBuffer)
		{
			this.StepSaveData = saveBuffer["step"];
			string scene = saveBuffer.GetString("scene");
			var player = ModuleDalraDor2.DalraDor2.cs2Player;
			if (player != null)
			{
				player.EndTask();
			}
			this.loadedTask = string.IsNullOrEmpty(scene) ? null : this.Load(scene, true);
			return this.loadedTask != null && this.loadedTask.OnLoadData(saveBuffer);
		}

		public void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			text.Add($"scene: {saveBuffer.GetString("scene")} {saveBuffer.GetString("currentLabel")}");
		}

		public List<string> GetSavePackKeys()
		{
			return null;
		}

		public bool OnAfterLoad()
		{
			ScriptTask task = this.loadedTask;
			this.loadedTask = null;
			return task != null && task.OnAfterLoad();
		}
	}
}

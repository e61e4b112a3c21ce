using System.Collections.Generic;
using DalraDor.File;
using DalraDor.Module;
using DalraDor.Value;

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

		/// <summary>
		/// The variables and the string table as they stood when the current page began, and the
		/// live ones while a save is made.
		/// </summary>
		private byte[] stepVariable;
		private Dictionary<int, string> stepStringTable;
		private byte[] liveVariable;
		private Dictionary<int, string> liveStringTable;

		public ScriptModelCs2Scene(string name, string fileTag, ScriptLoader loaderModel) : base(name, fileTag, loaderModel)
		{
		}

		/// <summary>
		/// Takes the step data of the page that begins, with the variables and the string table
		/// as they stand.
		/// </summary>
		public void SetStepSaveData(byte[] data)
		{
			this.StepSaveData = data;
			this.stepVariable = SaveBuffer.ObjectToByteArray(GlobalData.Instance.globalVariableSet);
			this.stepStringTable = GlobalData.Instance.stringVariable.Export();
		}

		/// <summary>
		/// Takes the scene task that runs now as the one the save holds, and puts back the
		/// variables and the string table its page began with, since a load plays the page again.
		/// </summary>
		public void BeforeSave()
		{
			var player = ModuleDalraDor2.DalraDor2.cs2Player;
			this.saveTask = player != null ? player.GetTask() : null;
			this.liveVariable = SaveBuffer.ObjectToByteArray(GlobalData.Instance.globalVariableSet);
			this.liveStringTable = GlobalData.Instance.stringVariable.Export();
			if (this.stepVariable != null)
			{
				SetVariable(this.stepVariable, this.stepStringTable);
			}
		}

		/// <summary>
		/// Puts the live variables and string table back.
		/// </summary>
		public void AfterSave()
		{
			this.saveTask = null;
			SetVariable(this.liveVariable, this.liveStringTable);
		}

		private static void SetVariable(byte[] variable, Dictionary<int, string> stringTable)
		{
			GlobalData.Instance.globalVariableSet.CopyValue(SaveBuffer.ObjectFromByteArray<VariableSet>(variable));
			GlobalData.Instance.stringVariable.Import(stringTable);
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

using System.Collections.Generic;
using DalraDor.Script;

namespace DalraDor.Module
{
	/// <summary>
	/// Holds the modules and the running script tasks and updates them each frame: the
	/// modules first, then the tasks in the order they started.
	/// </summary>
	public class ModuleManager : SingletonClass<ModuleManager>
	{
		private readonly List<ModuleBase> modules = new List<ModuleBase>();
		private readonly List<ScriptTask> tasks = new List<ScriptTask>();

		public void Add(ModuleBase module)
		{
			this.modules.Add(module);
		}

		public T GetModule<T>() where T : ModuleBase
		{
			foreach (ModuleBase module in this.modules)
			{
				if (module is T found)
				{
					return found;
				}
			}
			return null;
		}

		public void Initialize()
		{
			foreach (ModuleBase module in this.modules)
			{
				module.Initialize();
			}
		}

		public void BeforeUpdate()
		{
			foreach (ModuleBase module in this.modules)
			{
				module.BeforeUpdate();
			}
		}

		/// <summary>
		/// A task started during the frame is first updated in the next one; an ended task is
		/// not updated again.
		/// </summary>
		public void Update(float deltaTime)
		{
			foreach (ModuleBase module in this.modules)
			{
				module.Update(deltaTime);
			}
			foreach (ScriptTask task in this.tasks.ToArray())
			{
				if (this.tasks.Contains(task))
				{
					task.Update(deltaTime);
				}
			}
		}

		public void ToggleDevelopView(bool isActive)
		{
			foreach (ModuleBase module in this.modules)
			{
				module.ToggleDevelopView(isActive);
			}
		}

		public void AddTask(ScriptTask task)
		{
			if (!this.tasks.Contains(task))
			{
				this.tasks.Add(task);
			}
		}

		public void RemoveTask(ScriptTask task)
		{
			this.tasks.Remove(task);
		}
	}
}

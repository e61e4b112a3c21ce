using System.Collections.Generic;

namespace DalraDor.Script
{
	/// <summary>
	/// The script models by name ("FeScript", "DalraDorScene"), registered by ScriptSetup.
	/// </summary>
	public class ScriptModelManager : SingletonClass<ScriptModelManager>
	{
		private readonly Dictionary<string, ScriptModel> models = new Dictionary<string, ScriptModel>();

		public void Initialize()
		{
			this.models.Clear();
		}

		public void Add(ScriptModel model)
		{
			this.models[model.Name] = model;
		}

		/// <summary>
		/// Null for an unknown name.
		/// </summary>
		public ScriptModel this[string name]
		{
			get
			{
				ScriptModel model;
				return name != null && this.models.TryGetValue(name, out model) ? model : null;
			}
		}

		public void Update(float deltaTime)
		{
			foreach (ScriptModel model in this.models.Values)
			{
				model.Update(deltaTime);
			}
		}
	}
}

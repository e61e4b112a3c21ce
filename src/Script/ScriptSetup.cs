namespace DalraDor.Script
{
	/// <summary>
	/// Registers the script models with their file tags: FeScript screens ("FeScript", tag FES)
	/// and CS2 scenes ("DalraDorScene", tag SCENE). The modules that run them set their tasks.
	/// </summary>
	public class ScriptSetup
	{
		public ScriptSetup()
		{
			ScriptModelManager manager = SingletonClass<ScriptModelManager>.Instance;
			TextLoader textLoader = new TextLoaderUnity();
			manager.Add(new ScriptModel("FeScript", "FES", new ScriptLoader()) { TextLoader = textLoader });
			manager.Add(new ScriptModelCs2Scene("DalraDorScene", "SCENE", new ScriptLoaderCs2()) { TextLoader = textLoader });
		}
	}
}

namespace DalraDor.Script
{
	public class ScriptModelCs2Scene : ScriptModel
	{
		public ScriptModelCs2Scene(string name, string fileTag, ScriptLoader loaderModel) : base(name, fileTag, loaderModel)
		{
		}
	}
}

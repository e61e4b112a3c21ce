namespace DalraDor.Script
{
	/// <summary>
	/// A label of a scene file: the block name after "*" and the file that holds it.
	/// </summary>
	public class LabelInfo
	{
		public string LabelName { get; private set; }

		/// <summary>
		/// The scene file, the name a scene is loaded by.
		/// </summary>
		public string SceneName { get; private set; }

		public LabelInfo(string labelName, string sceneName)
		{
			this.LabelName = labelName;
			this.SceneName = sceneName;
		}
	}
}

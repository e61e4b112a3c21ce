namespace DalraDor.Script
{
	/// <summary>
	/// A label of a scene file: the file that holds it (the label's name is its key in
	/// LabelManager.GetLabels).
	/// </summary>
	public class LabelInfo
	{
		/// <summary>
		/// The scene file, the name a scene is loaded by.
		/// </summary>
		public string SceneName { get; private set; }

		public LabelInfo(string sceneName)
		{
			this.SceneName = sceneName;
		}
	}
}

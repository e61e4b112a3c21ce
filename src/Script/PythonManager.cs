using System.Collections.Generic;

namespace DalraDor.Script
{
	/// <summary>
	/// Holds the Python instance of the running scene task: a scene's Python files load into it
	/// and share it, and the scene's end releases it with everything its scripts made.
	/// </summary>
	public class PythonManager : SingletonClass<PythonManager>
	{
		PythonInstance sceneInstance;

		/// <summary>
		/// The files already run in sceneInstance; a file's body runs once per scene task.
		/// </summary>
		HashSet<string> loadedFiles = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Loads the PYTHON file into the scene task's instance, the first time it is named, and
		/// calls its function (none when empty). False, logged, when a step fails.
		/// </summary>
		public bool Run(string fileName, string function)
		{
			if (sceneInstance == null)
			{
				sceneInstance = new PythonInstance();
			}
			if (!loadedFiles.Contains(fileName))
			{
				var source = SingletonClass<global::DalraDor.File.FileManager>.Instance.ReadString("PYTHON", fileName);
				if (source == null)
				{
					UnityEngine.Debug.LogError("python script read error: " + fileName);
					return false;
				}
				sceneInstance.SetSourceFileName(fileName);
				if (!sceneInstance.LoadWithExecute(source))
				{
					return false;
				}
				loadedFiles.Add(fileName);
			}
			return string.IsNullOrEmpty(function) || sceneInstance.CallAction(function);
		}

		/// <summary>
		/// Called when the scene ends: disposes the instance and its objects; the next scene starts
		/// a new one.
		/// </summary>
		public void OnReleaseSceneTask()
		{
			if (sceneInstance != null)
			{
				sceneInstance.Dispose();
				sceneInstance = null;
			}
			loadedFiles.Clear();
		}
	}
}

using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace DalraDor.Script
{
	/// <summary>
	/// One Python script module over IronPython: its own scope and its own PythonAPI, whose members
	/// the script sees as globals. Disposing it releases the graphics, images and layers the script
	/// made.
	/// </summary>
	public class PythonInstance : System.IDisposable
	{
		/// <summary>
		/// The PythonAPI members put into the scope under their own names, e.g. cg.load(1, "ev01")
		/// or log("text").
		/// </summary>
		static readonly string[] ApiNames = { "bg", "cg", "eg", "fg", "image", "graphic", "layer", "log", "rand" };

		/// <summary>
		/// One engine for every instance; instances stay apart through their scopes.
		/// </summary>
		static ScriptEngine engine;

		ScriptScope scope;
		PythonAPI api;
		string sourceFileName = "<string>";

		public PythonInstance()
		{
			if (engine == null)
			{
				engine = Python.CreateEngine();
			}
			scope = engine.CreateScope();
			api = new PythonAPI();
			foreach (var name in ApiNames)
			{
				// A property gives its object, a method a bound method that picks its overload.
				scope.SetVariable(name, engine.Operations.GetMember(api, name));
			}
		}

		/// <summary>
		/// The name error messages and tracebacks give for the source.
		/// </summary>
		public void SetSourceFileName(string fileName)
		{
			sourceFileName = fileName;
		}

		/// <summary>
		/// Runs the source as the module's body, so its functions become callable; false, with the
		/// error logged, when it does not compile or fails.
		/// </summary>
		public bool LoadWithExecute(string source)
		{
			try
			{
				engine.CreateScriptSourceFromString(source, sourceFileName, SourceCodeKind.File).Execute(scope);
				return true;
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogError(engine.GetService<ExceptionOperations>().FormatException(e));
				return false;
			}
		}

		/// <summary>
		/// Calls a function of the script without arguments; false, logged, when the function is
		/// missing or raises.
		/// </summary>
		public bool CallAction(string functionName)
		{
			System.Action action;
			if (scope == null || !scope.TryGetVariable(functionName, out action))
			{
				UnityEngine.Debug.LogError("python function not found: " + functionName);
				return false;
			}
			try
			{
				action();
				return true;
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.LogError(engine.GetService<ExceptionOperations>().FormatException(e));
				return false;
			}
		}

		public void Dispose()
		{
			if (api != null) { api.Dispose(); api = null; }
			scope = null;
		}
	}
}

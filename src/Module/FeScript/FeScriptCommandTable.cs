using System;
using System.Collections.Generic;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// One command vocabulary of the script player: T (FeScriptMainCommand or
	/// FeScriptObjectCommand) is the table of command names and their handlers. A handler gets
	/// the player, the objects the line names (null for a main command) and the words of the
	/// line from the command's name on, and gives the wait the line starts.
	/// </summary>
	public class FeScriptCommandTable<T> : SingletonClass<FeScriptCommandTable<T>>
		where T : Dictionary<string, Func<FeScriptPlayer, List<FeScriptObject>, string[], WaitStatus>>, new()
	{
		private T commands;

		protected override void _Initialize()
		{
			commands = new T();
		}

		public bool TryGetCommand(string name)
		{
			return name != null && commands.ContainsKey(name);
		}

		/// <summary>
		/// A main command line: param[0] is the command.
		/// </summary>
		public WaitStatus PlayCommand(FeScriptPlayer player, string[] param)
		{
			return PlayCommand(player, null, param);
		}

		/// <summary>
		/// An object command line without the object's name: param[0] is the command, run on each
		/// of objects. No command or no wait gives a cleared wait.
		/// </summary>
		public WaitStatus PlayCommand(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			Func<FeScriptPlayer, List<FeScriptObject>, string[], WaitStatus> command;
			if (param.Length == 0 || commands.TryGetValue(param[0], out command) == false)
			{
				return new WaitStatus();
			}
			return command(player, objects, param) ?? new WaitStatus();
		}
	}
}

using System;
using System.Collections.Generic;
using DalraDor.Collision;
using DalraDor.Value;
using UnityEngine;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// A CS2 command vocabulary: command name to handler. CallCommand parses a line into a
	/// NovelCommandModel that runs the handler when it is played. The helpers read a word of the
	/// line as a number through the expression evaluator, so variables may stand for numbers.
	/// </summary>
	public class Cs2CommandTable
	{
		private readonly Dictionary<string, Action<NovelCommandModel>> commands = new Dictionary<string, Action<NovelCommandModel>>();

		public void Add(string name, Action<NovelCommandModel> handler)
		{
			this.commands[name] = handler;
		}

		public bool TryGetCommand(string name)
		{
			return name != null && this.commands.ContainsKey(name);
		}

		/// <summary>
		/// The command of split[0] with the words of the line; no CS2 command ends the queuing.
		/// </summary>
		public CommandResult CallCommand(NovelCommand novelCommand, string[] split, out NovelCommandModel command)
		{
			command = new NovelCommandModel(novelCommand, split, this.commands[split[0]]);
			return CommandResult.Continue;
		}

		/// <summary>
		/// Runs the handler named by words[index] of a line (a graphic or sound line's sub-command)
		/// on the line's model; false when this table has none.
		/// </summary>
		public bool Play(NovelCommandModel model, int index)
		{
			Action<NovelCommandModel> handler;
			if (model.Param.Length <= index || !this.commands.TryGetValue(model.Param[index], out handler))
			{
				return false;
			}
			handler(model);
			return true;
		}

		public static string Word(NovelCommandModel model, int index, string defaultValue = null)
		{
			return index < model.Param.Length ? model.Param[index] : defaultValue;
		}

		/// <summary>
		/// The word evaluated as an expression; defaultValue when it is missing, "@" or no
		/// number.
		/// </summary>
		public static int Int(NovelCommandModel model, int index, int defaultValue = 0)
		{
			string word = Word(model, index);
			if (word == null || word == "@")
			{
				return defaultValue;
			}
			VariableData variableData = SingletonClass<VariableData>.Instance;
			string result;
			int value;
			if (variableData.CalcExpression(word, out result) && variableData.ResultValue.GetInt(out value))
			{
				return value;
			}
			return defaultValue;
		}

	}
}

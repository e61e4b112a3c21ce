using System.Collections.Generic;
using DalraDor.File;

namespace DalraDor.Command
{
	/// <summary>
	/// The commands of a CS2 script parsed ahead, by source line. SetCurrentLine picks a line,
	/// Dequeue hands out its commands in order; a line may be played again later.
	/// </summary>
	public class CommandQueue
	{
		private readonly Dictionary<int, List<CommandModel>> lines = new Dictionary<int, List<CommandModel>>();
		private List<CommandModel> current;
		private int currentIndex;

		public void Clear()
		{
			this.lines.Clear();
			this.current = null;
		}

		/// <summary>
		/// Adds a command that belongs to no line, such as the End marker.
		/// </summary>
		public void Enqueue(CommandModel command)
		{
			this.Enqueue(-1, command);
		}

		public void Enqueue(int sourceLine, CommandModel command)
		{
			List<CommandModel> list;
			if (!this.lines.TryGetValue(sourceLine, out list))
			{
				list = new List<CommandModel>();
				this.lines[sourceLine] = list;
			}
			list.Add(command);
		}

		/// <summary>
		/// False when no command was queued for the line: it is then an expression.
		/// </summary>
		public bool SetCurrentLine(int sourceLine)
		{
			this.currentIndex = 0;
			return this.lines.TryGetValue(sourceLine, out this.current);
		}

		public bool Dequeue(out CommandModel command)
		{
			command = null;
			if (this.current == null || this.currentIndex >= this.current.Count)
			{
				return false;
			}
			command = this.current[this.currentIndex++];
			return true;
		}
	}
}

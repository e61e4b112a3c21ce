using System.Collections.Generic;
using DalraDor.Wait;

namespace DalraDor.Script
{
	/// <summary>
	/// Cuts FeScript text into blocks: a line "*NAME rest" opens block "NAME.k" (k counts the
	/// earlier blocks of that NAME) with rest as its AttributeFeScript; the lines after it, less
	/// comments and blank lines, are the block's lines. Lines before the first block are left.
	/// </summary>
	public class ScriptLoader
	{
		protected readonly Flow flow = new Flow();
		private Dictionary<string, int> blockCounts;
		protected LabelBlocks labelBlocks;
		protected LabelBlocks.Block currentBlock;

		public LabelManager LabelManager { get; set; }

		/// <summary>
		/// The blocks of text; each fault is added to errors, with its line number.
		/// </summary>
		public LabelBlocks Cut(string text, List<string> errors)
		{
			this.blockCounts = new Dictionary<string, int>();
			this.labelBlocks = new LabelBlocks();
			this.currentBlock = null;
			string[] lines = text.Replace("\r", "").Split('\n');
			for (int n = 0; n < lines.Length; n++)
			{
				string line = lines[n];
				this.flow.CutComment(ref line);
				line = line.Trim(' ', '\t', '\uFEFF');
				if (line.Length == 0)
				{
					continue;
				}
				if (line[0] == '*')
				{
					string[] head = line.Substring(1).Split(new[] { ' ', '\t' }, 2, System.StringSplitOptions.RemoveEmptyEntries);
					if (head.Length == 0)
					{
						errors.Add($"{n + 1}: block without a name");
						continue;
					}
					this.OpenBlock(head[0], head.Length > 1 ? head[1].Trim(' ', '\t') : "");
				}
				else if (this.currentBlock != null)
				{
					this.AddLine(line, n + 1);
				}
			}
			return this.labelBlocks;
		}

		/// <summary>
		/// Adds the next block of name, "name.k".
		/// </summary>
		protected LabelBlocks.Block NewBlock(string name)
		{
			int count;
			this.blockCounts.TryGetValue(name, out count);
			this.blockCounts[name] = count + 1;
			var block = new LabelBlocks.Block(name + "." + count);
			this.labelBlocks.Add(block);
			return block;
		}

		protected virtual void OpenBlock(string name, string rest)
		{
			this.currentBlock = this.NewBlock(name);
			this.currentBlock.Attribute = new AttributeFeScript(rest);
		}

		protected virtual void AddLine(string line, int sourceLine)
		{
			this.currentBlock.AddLine(line, sourceLine);
		}
	}
}

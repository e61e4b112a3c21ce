using System.Collections.Generic;

namespace DalraDor.Script
{
	/// <summary>
	/// The blocks of one script, in file order, with a cursor: the current block and the
	/// current line in it. A block is named "NAME.k"; its label is the name cut at the last dot.
	/// </summary>
	public class LabelBlocks
	{
		public class Block
		{
			public string Name { get; private set; }

			/// <summary>
			/// The name's parts: "scene.3" gives ["scene", "3"].
			/// </summary>
			public List<string> Label { get; private set; }

			public List<string> Lines { get; private set; } = new List<string>();

			/// <summary>
			/// The source line (from 1) of each line.
			/// </summary>
			public List<int> SourceLines { get; private set; } = new List<int>();

			/// <summary>
			/// What the block's opening line says after its name (AttributeFeScript).
			/// </summary>
			public object Attribute { get; set; }

			/// <summary>
			/// Files the block uses, opened ahead by FileCacheManager; null when none are known.
			/// </summary>
			public List<string> Files { get; set; }

			public bool CacheFlag { get; set; }

			public Block(string name)
			{
				this.Name = name;
				int dot = name.LastIndexOf('.');
				this.Label = dot < 0 ? new List<string> { name } : new List<string> { name.Substring(0, dot), name.Substring(dot + 1) };
			}

			public void AddLine(string line, int sourceLine)
			{
				this.Lines.Add(line);
				this.SourceLines.Add(sourceLine);
			}
		}

		/// <summary>
		/// A saved cursor, for ImportCurrent.
		/// </summary>
		public class CurrentStock
		{
			internal int BlockIndex;
			internal int Line;
		}

		private readonly List<Block> blocks = new List<Block>();
		private readonly Dictionary<string, int> blockIndex = new Dictionary<string, int>();
		private int current;

		public void Add(Block block)
		{
			this.blockIndex.Add(block.Name, this.blocks.Count);
			this.blocks.Add(block);
		}

		public Block this[string name]
		{
			get
			{
				int index;
				return name != null && this.blockIndex.TryGetValue(name, out index) ? this.blocks[index] : null;
			}
		}

		public Block CurrentBlock
		{
			get { return this.current < this.blocks.Count ? this.blocks[this.current] : null; }
		}

		public string CurrentBlockName
		{
			get { return this.CurrentBlock != null ? this.CurrentBlock.Name : null; }
		}

		public List<string> CurrentLabel
		{
			get { return this.CurrentBlock != null ? this.CurrentBlock.Label : null; }
		}

		public int CurrentLine { get; private set; }

		public int CurrentSourceLine
		{
			get { return this.CurrentLine >= 0 && this.CurrentLine < this.TextCount ? this.CurrentBlock.SourceLines[this.CurrentLine] : -1; }
		}

		public int TextCount
		{
			get { return this.CurrentBlock != null ? this.CurrentBlock.Lines.Count : 0; }
		}

		public bool IsEnd
		{
			get { return this.CurrentLine >= this.TextCount; }
		}

		public IEnumerable<string> EnumerateLabels()
		{
			foreach (Block block in this.blocks)
			{
				yield return block.Name;
			}
		}

		/// <summary>
		/// The label of the block offset blocks after the current one; null past the end.
		/// </summary>
		public List<string> GetLabel(int offset)
		{
			int index = this.current + offset;
			return index >= 0 && index < this.blocks.Count ? this.blocks[index].Label : null;
		}

		public string JoinName(List<string> label)
		{
			return label != null ? string.Join(".", label) : null;
		}

		/// <summary>
		/// The current line; null past the end.
		/// </summary>
		public string GetLine()
		{
			return this.GetLine(this.CurrentLine);
		}

		public string GetLine(int line)
		{
			return line >= 0 && line < this.TextCount ? this.CurrentBlock.Lines[line] : null;
		}

		public bool GetLine(out string line)
		{
			line = this.GetLine();
			return line != null;
		}

		public void Seek(int line)
		{
			this.CurrentLine = line;
		}

		/// <summary>
		/// Moves to line 0 of the named block; false, with the cursor kept, when there is none.
		/// </summary>
		public bool SetCurrentBlock(string name)
		{
			int index;
			if (name == null || !this.blockIndex.TryGetValue(name, out index))
			{
				return false;
			}
			this.current = index;
			this.CurrentLine = 0;
			return true;
		}

		public bool SetLabel(string name)
		{
			return this.SetCurrentBlock(name);
		}

		public bool SetLabel(List<string> label)
		{
			return this.SetCurrentBlock(this.JoinName(label));
		}

		/// <summary>
		/// Moves count blocks on, to line 0; false, with the cursor kept, past either end.
		/// </summary>
		public bool StepLabel(int count)
		{
			int index = this.current + count;
			if (index < 0 || index >= this.blocks.Count)
			{
				return false;
			}
			this.current = index;
			this.CurrentLine = 0;
			return true;
		}

		/// <summary>
		/// Moves count lines; false when that leaves the block's lines.
		/// </summary>
		public bool StepLine(int count = 1)
		{
			this.CurrentLine += count;
			return this.CurrentLine >= 0 && this.CurrentLine < this.TextCount;
		}

		public CurrentStock ExportCurrent()
		{
			return new CurrentStock { BlockIndex = this.current, Line = this.CurrentLine };
		}

		public void ImportCurrent(CurrentStock stock)
		{
			this.current = stock.BlockIndex;
			this.CurrentLine = stock.Line;
		}
	}
}

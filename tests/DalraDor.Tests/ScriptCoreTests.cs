/*
 * Tests the script core: expressions evaluated against variable sets bound through the shared
 * VariableData instance, FeScript and CS2 scene text cut into label blocks, if/else/endif mapping,
 * and a loaded task run frame by frame through ModuleManager. VariableData.Instance is
 * process-wide state, so each test binds fresh variable sets before it evaluates anything.
 */
using System.Collections.Generic;
using DalraDor;
using DalraDor.File;
using DalraDor.Module;
using DalraDor.Module.FeScript;
using DalraDor.Script;
using DalraDor.Value;
using DalraDor.Wait;
using Xunit;

namespace DalraDor.Tests
{
	public class ScriptCoreTests
	{
		/// <summary>
		/// Text before the first '*' belongs to no block, and a repeated label gets the suffixes .0
		/// and .1. Words after a label name become the block's fixStatement. A "//" comment is cut
		/// from "#0 = 1 // set" but not from inside the "a//b" string. START.0 keeps seven lines
		/// because the blank line is dropped.
		/// </summary>
		private const string FeScriptText =
			"// head\n" +
			"before any block\n" +
			"*START\n" +
			"#0 = 1 // set\n" +
			"if #0==1\n" +
			"\t#1 = 1\n" +
			"else\n" +
			"\t#1 = 2\n" +
			"endif\n" +
			"if #0==2 #2 = 1\n" +
			"\n" +
			"*SUB\n" +
			"if #0\n" +
			"if #1\n" +
			"endif\n" +
			"endif\n" +
			"*OBJECT name x y\n" +
			"btn 1 2\n" +
			"*OBJECT name file\n" +
			"$0 = \"a//b\"\n";

		/// <summary>
		/// The label line becomes a header block with no lines. A page closes at the first command
		/// after message lines, so "cg" starts page 2 and "wait 10" starts page 3.
		/// </summary>
		private const string SceneText =
			"*0_02_06 title\n" +
			"bg 0 load bg01\n" +
			"【name】Hello.\n" +
			"　More text.\n" +
			"cg 1 load ev01\n" +
			"「Second page」\n" +
			"wait 10\n";

		/// <summary>
		/// The local set is 512 wide, so numbers past it fall through SetParent to the global set.
		/// Binding the local set makes it the one that Calc and the expression evaluator read and
		/// write.
		/// </summary>
		private static (VariableSet local, VariableSet global) BindVariables()
		{
			var global = new VariableSet(1024, 2048);
			var local = new VariableSet(ScriptTask.LocalVariableCount, ScriptTask.LocalVariableCount);
			local.SetParent(global);
			VariableData.Instance.Data.SetVariable(local);
			return (local, global);
		}

		private static string Calc(string expression)
		{
			// The result string is the failure message, so a failed expression shows its error
			// text.
			Assert.True(VariableData.Instance.CalcExpression(expression, out string result), result);
			return result;
		}

		[Fact]
		public void ExpressionsFollowPrecedenceAndAssign()
		{
			var (local, _) = BindVariables();

			// The assignment returns its value: 2 + 3 * 4 = 14, which is stored in #0.
			Assert.Equal("14", Calc("#0 = 2 + 3 * 4"));
			Assert.Equal("20", Calc("(2 + 3) * 4"));
			Assert.Equal("3", Calc("10 - 4 - 3"));
			Assert.Equal("1", Calc("7 % 3"));
			Assert.Equal("-13", Calc("-#0 + 1"));
			// The left side is already true, so "1 / 0" is never evaluated; on its own it fails,
			// as a later test shows.
			Assert.Equal("true", Calc("1 + 2 == 3 && !(4 < 3) || 1 / 0"));
			Assert.Equal("false", Calc("#0 >= 15"));
			// Assignment binds to the right: #1 = 2 runs first, then #0 += 2 gives 14 + 2 = 16.
			Assert.Equal("16", Calc("#0 += #1 = 2"));
			Assert.Equal(2, local.IntVariable[1]);
			Assert.Equal("a16", Calc("$1 = \"a\" + #0"));
			Assert.Equal("a16", local.StringVariable[1]);
			Assert.Equal("true", Calc("$1 == \"a16\""));

			// The right side of a decided || or && is not evaluated.
			Calc("#0 == 16 || (#5 = 1)");
			// This && is false on its left side, so (#5 = 1) does not run.
			Calc("#0 != 16 && (#5 = 1)");
			Assert.Equal(0, local.IntVariable[5]);

			// "@" reads the default set here, so 4 + 1 = 5.
			VariableData.Instance.Data.SetDefault(4);
			Assert.Equal("5", Calc("@ + 1"));
		}

		[Fact]
		public void NamedIntsShareTheIntTableAndHighNumbersFallToTheParent()
		{
			var (local, global) = BindVariables();

			// The named int takes a slot in the int table and can then be read by name.
			local.IntVariable.SetValue<int>("_FRAME_", 9);
			Assert.Equal("18", Calc("_FRAME_ * 2"));
			Calc("_EXITCODE_ = 3");
			Assert.Equal(3, local.IntVariable[local.IntVariable.IndexOf("_EXITCODE_")]);

			// #600 and $700 are past the local width of 512, so the writes land in the global set.
			Calc("#600 = 5");
			Calc("$700 = \"g\"");
			Assert.Equal(5, global.IntVariable[600]);
			Assert.Equal("g", global.StringVariable[700]);
			// Named slots and writes to the parent do not grow the local table.
			Assert.Equal(512, local.IntVariable.Count);

			// Without a parent the global numbers are not there.
			local.SetParent(null);
			Assert.False(VariableData.Instance.CalcExpression("#600", out _));
		}

		[Fact]
		public void FaultyExpressionsFailAndAnUnmatchedParenthesisEndsOne()
		{
			var (local, _) = BindVariables();

			foreach (string bad in new[] { "1 / 0", "#0 =", "_NOPE_ + 1", "1 2", "\"abc\" * 2", "(1 + 2", "\"open", "#" })
			{
				Assert.False(VariableData.Instance.CalcExpression(bad, out string error), bad);
				Assert.False(string.IsNullOrEmpty(error));
				// A failed evaluation also leaves no int result; GetInt reports false and gives
				// -1.
				Assert.False(VariableData.Instance.ResultValue.GetInt(out int none));
				Assert.Equal(-1, none);
			}

			// The unmatched ')' ends the expression, so "#8 = 2" never runs.
			Calc("#7 = 1) #8 = 2");
			Assert.Equal(1, local.IntVariable[7]);
			Assert.Equal(0, local.IntVariable[8]);

			// As the CS2 if reads it: the condition after "if(" stops at its ')'.
			var enumerator = new StringEnumerator("if( (#7 + 1) == 2 ) bg 0 load x");
			Assert.True(enumerator.Compare("if"));
			// Position 3 skips "if", so evaluation starts at "(".
			enumerator.Position = 3;
			Assert.True(VariableData.Instance.CalcExpression(enumerator));
			Assert.True(VariableData.Instance.ResultValue.GetBool(out bool condition));
			Assert.True(condition);
			Assert.Equal(") bg 0 load x", enumerator.Remain);
		}

		[Fact]
		public void VariablesSurviveAProtobufRoundTrip()
		{
			var (local, _) = BindVariables();
			local.IntVariable[3] = 42;
			local.StringVariable[2] = "text";

			// The round trip goes through SaveBuffer byte arrays.
			var copy = SaveBuffer.ObjectFromByteArray<VariableSet>(SaveBuffer.ObjectToByteArray(local));

			Assert.Equal(512, copy.IntVariable.Count);
			Assert.Equal(42, copy.intVariable[3]);
			Assert.Equal("text", copy.StringVariable[2]);
			copy.IntVariable.SetValue<int>("_FRAME_", 1);

			var target = new VariableSet(1024, 2048);
			// CopyValue fills the larger target set from the 512-wide copy.
			target.CopyValue(copy);
			Assert.Equal(42, target.IntVariable[3]);
		}

		[Fact]
		public void FeScriptTextIsCutIntoBlocksWithAttributes()
		{
			var errors = new List<string>();
			LabelBlocks blocks = new ScriptLoader().Cut(FeScriptText, errors);

			Assert.Empty(errors);
			Assert.Equal(new[] { "START.0", "SUB.0", "OBJECT.0", "OBJECT.1" }, blocks.EnumerateLabels());
			Assert.Equal("START.0", blocks.CurrentBlockName);
			Assert.Equal("#0 = 1", blocks.GetLine());
			// "#0 = 1" is the fourth source line, counting from 1.
			Assert.Equal(4, blocks.CurrentSourceLine);
			Assert.Equal(7, blocks.TextCount);

			Assert.True(blocks.SetCurrentBlock("OBJECT.1"));
			Assert.Equal("name file", ((AttributeFeScript)blocks.CurrentBlock.Attribute).fixStatement);
			Assert.Equal(new[] { "OBJECT", "1" }, blocks.CurrentLabel);
			Assert.Equal("$0 = \"a//b\"", blocks.GetLine());
			// Stepping past the last line returns false and leaves the block at its end.
			Assert.False(blocks.StepLine(1));
			Assert.True(blocks.IsEnd);

			// The snapshot keeps OBJECT.1 as current. The failed SetCurrentBlock does not move the
			// cursor, so StepLabel(-1) lands on OBJECT.0.
			var stock = blocks.ExportCurrent();
			Assert.False(blocks.SetCurrentBlock("MISSING.0"));
			Assert.True(blocks.StepLabel(-1));
			Assert.Equal("btn 1 2", blocks.GetLine());
			blocks.ImportCurrent(stock);
			Assert.Equal("OBJECT.1", blocks.CurrentBlockName);
			Assert.False(blocks.StepLabel(1));

			// A bare "*" records one error and makes no block; only A remains.
			Assert.Single(new ScriptLoader().Cut("*\n*A\n", errors).EnumerateLabels());
			Assert.Single(errors);
		}

		[Fact]
		public void SceneTextIsCutIntoAHeaderAndPagesThatEndAfterMessages()
		{
			LabelBlocks blocks = new ScriptLoaderCs2().Cut(SceneText, new List<string>());

			Assert.Equal(new[] { "0_02_06.0", "0_02_06.1", "0_02_06.2", "0_02_06.3" }, blocks.EnumerateLabels());
			Assert.Equal("title", ((AttributeFeScript)blocks.CurrentBlock.Attribute).fixStatement);
			Assert.Equal(0, blocks.TextCount);
			Assert.True(blocks.StepLabel(1));
			Assert.Equal(new[] { "bg 0 load bg01", "【name】Hello.", "　More text." }, blocks.CurrentBlock.Lines);
			Assert.True(blocks.StepLabel(1));
			Assert.Equal(new[] { "cg 1 load ev01", "「Second page」" }, blocks.CurrentBlock.Lines);
			// "cg" is the fifth line of the scene text.
			Assert.Equal(5, blocks.CurrentSourceLine);
			Assert.True(blocks.StepLabel(1));
			Assert.Equal("wait 10", blocks.GetLine());
			Assert.Equal(new[] { "0_02_06", "3" }, blocks.CurrentLabel);
			Assert.Null(blocks.GetLabel(1));

			var message = new MessageTextCsScene();
			var flow = new Flow();
			Assert.False(flow.IsMessageText("#0 = 1", message));
			Assert.True(flow.IsMessageText("【card＠shown】Hello.", message));
			Assert.True(flow.IsMessageText("　More.", message));
			Assert.Equal("card＠shown", message.NameText);
			Assert.Equal(2, message.CurrentLine);
			Assert.Equal("Hello.", message[1]);
			Assert.Equal("　More.", message.Text(2));
		}

		[Fact]
		public void IfElseEndifLinesMapToTheLineControlMovesTo()
		{
			LabelBlocks blocks = new ScriptLoader().Cut(FeScriptText, new List<string>());
			blocks.SetCurrentBlock("OBJECT.0");

			// Building the manager leaves the current block unchanged.
			var manager = new FeScriptIfElseStateManager(blocks);

			Assert.Equal("OBJECT.0", blocks.CurrentBlockName);
			// START.0: 1 if, 3 else, 5 endif, 6 a one-line if.
			Assert.Equal(3, manager.GetNext("START.0", 1));
			Assert.Equal(5, manager.GetNext("START.0", 3));
			// A one-line if maps to the next line, 7.
			Assert.Equal(7, manager.GetNext("START.0", 6));
			// SUB.0: nested ifs end at their own endif.
			Assert.Equal(3, manager.GetNext("SUB.0", 0));
			// In SUB.0 the outer if at 0 maps to the endif at 3, and the inner if at 1 maps to the
			// endif at 2.
			Assert.Equal(2, manager.GetNext("SUB.0", 1));
			Assert.Equal(-1, manager.GetNext("NONE.0", 0));
		}

		private class MemoryLoader : TextLoader
		{
			public override string Load(string tagName, string fileName)
			{
				// Any other tag or name returns null, which Load reports as a missing file.
				return tagName == "FES" && fileName == "flow" ? "*START\n#0 = 2\n#0 *= 3\n" : null;
			}
		}

		/// <summary>
		/// Runs one line a frame and exits with #0 at the end of its block.
		/// </summary>
		private class LineTask : ScriptTask
		{
			public int Updates;

			public override ScriptTask CreateTask()
			{
				return new LineTask();
			}

			public override void OnUpdate(float deltaTime)
			{
				this.Updates++;
				if (this.LabelBlocks.IsEnd)
				{
					this.SetExitCode(this.Variable.IntVariable[0]);
					return;
				}
				// Each frame binds this task's variables because VariableData is shared.
				VariableData.Instance.Data.SetVariable(this.Variable);
				VariableData.Instance.CalcExpression(this.LabelBlocks.GetLine(), out _);
				this.LabelBlocks.StepLine(1);
			}
		}

		[Fact]
		public void ALoadedTaskRunsEachFrameUntilItsExitCode()
		{
			var model = new ScriptModel("Test", "FES", new ScriptLoader()) { TextLoader = new MemoryLoader() };
			// With no TaskModel set, Load gives null even for a readable file.
			Assert.Null(model.Load("flow", true));
			model.TaskModel = new LineTask();
			Assert.Null(model.Load("missing", true));
			Assert.NotEmpty(model.Errors);

			var task = (LineTask)model.Load("flow", true);
			// -1 marks a task with no exit code yet.
			Assert.Equal(-1, task.ExitCode);
			Assert.Same(task, model.FindTask("flow"));
			ModuleManager manager = ModuleManager.Instance;

			task.Sleep();
			manager.Update(1 / 60f);
			// A sleeping task is skipped by Update.
			Assert.Equal(0, task.Updates);
			task.Resume();
			// Frame 1 sets #0 = 2 and frame 2 makes it 6. Frame 3 finds the end of the block and
			// exits with 6. The last two frames do not call OnUpdate, so Updates stays at 3.
			for (int frame = 0; frame < 5; frame++)
			{
				manager.Update(1 / 60f);
			}
			Assert.Equal(6, task.ExitCode);
			Assert.Equal(3, task.Updates);

			task.EndTask();
			// EndTask removes the task from the model.
			Assert.Null(model.FindTask("flow"));
		}
	}
}

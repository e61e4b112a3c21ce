/*
 * Builds, for each label block of a script, a table from the line index of an if or else to the
 * line its branch ends at. The constructor walks all labels at once, switching the shared
 * LabelBlocks to each label and then restoring its previous position. ProcessIf scans lines and
 * calls itself for nested blocks, returning the line where each block closed. GetNext reads the
 * finished table.
 */
using DalraDor;
using DalraDor.Script;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	namespace Module
	{
		namespace FeScript
		{
			internal class FeScriptIfElseStateManager 
			{
				private static char[] SplitChar = { ' ', '\t' };

				/// <summary>
				/// Per label, maps an if or else line to its matching else or endif line;
				/// single-line forms map to the next line.
				/// </summary>
				Dictionary<string, Dictionary<int, int>> IfElseState = new Dictionary<string, Dictionary<int, int>>();
				LabelBlocks labelBlocks;

				public FeScriptIfElseStateManager(LabelBlocks block)
				{
					labelBlocks = block;
					CheckStatement();
				}

				/// <summary>
				/// Returns -1 when the label or line has no entry; TryGetValue sets the out value
				/// to zero on a miss inside a known label, so that case is reset to -1.
				/// </summary>
				public int GetNext(string label, int line)
				{
					int ret = -1;

					if (IfElseState.ContainsKey(label))
					{
						if (!IfElseState[label].TryGetValue(line, out ret)) { ret = -1; }
					}
					return ret;
				}

				private void CheckStatement()
				{
					// Saves the caller's current block, because SetLabel below moves it;
					// ImportCurrent puts it back once every label is scanned.
					var last = labelBlocks.ExportCurrent();

					foreach (var labelName in labelBlocks.EnumerateLabels())
					{
						labelBlocks.SetLabel(labelName);
						Dictionary<int, int> ifElseTable = new Dictionary<int, int>();
						IfElseState.Add(labelName, ifElseTable);

						ProcessIf(0, 0, ifElseTable);
					}
					labelBlocks.ImportCurrent(last);
				}

				/// <summary>
				/// Given lines "if a", "x", "else", "y", "endif" at 0 to 4, the table becomes {0→2,
				/// 2→4}, and the call returns 4 so the caller resumes after the endif.
				/// </summary>
				private int ProcessIf(int start, int current, Dictionary<int, int> labelState)
				{
					for (; current < labelBlocks.TextCount; current++)
					{
						var line = labelBlocks.GetLine(current);
						var splittedLine = line.Split(SplitChar, System.StringSplitOptions.RemoveEmptyEntries);
						if (splittedLine.Length == 0) { continue; }

						if (splittedLine[0] == "if")
						{
							// Three or more tokens means the if carries its statement on the same
							// line.
							if (splittedLine.Length >= 3)
							{
								// single line if
								labelState.Add(current, current + 1);
							}
							else
							{
								current = ProcessIf(current, current + 1, labelState);
							}
						}
						else if (splittedLine[0] == "else")
						{
							if (splittedLine.Length >= 2)
							{
								// single line else
								labelState.Add(current, current + 1);
								break;
							}
							else
							{
								labelState.Add(start, current);
								// The else line becomes the new start, so the following endif is
								// recorded against the else; the break then ends the enclosing if.
								current = ProcessIf(current, current + 1, labelState);
								break;
							}
						}
						else if (splittedLine[0] == "endif")
						{
							// An entry already at start means this endif has no open block left to
							// close.
							if (labelState.ContainsKey(start))
							{
								Debug.LogError($"不正な endif があるようです : {labelBlocks.CurrentBlockName} : {labelBlocks.TextCount}");
								break;
							}
							labelState.Add(start, current);
							break;
						}
					}

					return current;
				}
			}
		}
	}
}

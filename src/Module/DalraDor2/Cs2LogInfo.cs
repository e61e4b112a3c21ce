/*
 * Builds a backlog of message entries by replaying the player's route history. Starting at route
 * index 0, it loads each route's scene script at the recorded label. It parses every step from the
 * recorded one back to 0 into a LogNode holding the speaker name, the joined message text and pcm
 * file names. Building stops at logLimit nodes or when GetRoute returns null.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor;
using DalraDor.Module.DalraDor2;

namespace DalraDor.Module.DalraDor2
{
	public class Cs2LogInfo
	{
		public class LogNode
		{
			public string message = "";
			public string name = "";
			public List<string> pcmlist;
			public int routeIndex;
			public int step;

			public void ApendMessage(string mes)
			{
				if(message.Length > 0)
				{
					//\@で終わる場合は改行を追加しない、それ以外なら改行を入れる
					if(!message.EndsWith("\\@"))
					{
						message += "\\n";
					}
				}

				message += mes;
			}

			public void SetName(string name)
			{
				this.name = name;
			}

			public void ApendPcm(string pcm)
			{
				if(!string.IsNullOrEmpty(pcm))
				{
					if(pcmlist == null)
					{
						pcmlist = new List<string>();
					}

					pcmlist.Add(pcm);
				}
			}
		}

		private Cs2Player cs2Player;
		private int logLimit;

		public List<LogNode> Log{get; private set;} = new List<LogNode>();

		public Cs2LogInfo(Cs2Player player, int limit)
		{
			cs2Player = player;
			logLimit = limit;
			Build();
		}

		public void Dispose()
		{
			Log.Clear();
			Log = null;
		}

		/// <summary>
		/// Any index outside 0..Count-1 returns null instead of throwing.
		/// </summary>
		public LogNode GetNode(int index)
		{
			if(index < 0)
			{
				return null;
			}

			if(index >= Log.Count)
			{
				return null;
			}

			return Log[index];
		}

		private void Build()
		{
			Log.Clear();
			
			int index = 0;
			var routeInfo = cs2Player.GetCs2Data().routePathInfo;
			global::DalraDor.Script.MessageTextCsScene MessageText = new global::DalraDor.Script.MessageTextCsScene();
			while(Log.Count < logLimit)
			{
				var route = routeInfo.GetRoute(index);
				if(route == null)
				{
					break;
				}

				// A scene that fails to load is skipped, but index still advances, so nodes from
				// later routes keep their true routeIndex.
				var block = ModuleDalraDor2.DalraDor2.ScriptModelScene.LoadFromLabel(route.sceneName);
				if(block == null)
				{
					//何かエラーがあった
					//記録しない
					index++;
					continue;
				}

				block.SetLabel(route.sceneName + "." + route.step);

				var flow = cs2Player.GetScriptModel().FlowModel;

				// Steps run backwards: route.step 3 yields nodes for steps 3, 2, 1 and 0 in that
				// order. StepLabel(-1) moves the block to the previous label before the next pass.
				for(int step = route.step; step >= 0 && Log.Count < logLimit ; --step)
				{
					MessageText.Clear();
					var node = new LogNode();

					while(!block.IsEnd)
					{
						var args = block.GetLine();
						block.StepLine();
						
						flow.CutComment(ref args);
						
						if(string.IsNullOrWhiteSpace(args))
						{
							continue;
						}
						
						var split_args = args.Split(new char[]{ ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
						// A line counts as message text only if its first token does not start
						// with an ASCII letter or digit. Otherwise, a "pcm <name>" line whose name
						// is not a sound command is kept as a voice file.
						if(flow.IsMessageText(args, MessageText) && split_args.Length > 0 && split_args[0].Length > 0 && !split_args[0][0].IsAsciiLetterOrDigit())
						{
							if(MessageText.IsSetName)
							{
								node.SetName(MessageText.NameText);
							}

							if(MessageText.CurrentLine > 0)
							{
								node.ApendMessage(MessageText.Text(MessageText.CurrentLine));
							}
						}
						else if(split_args.Length >= 2 && split_args[0] == "pcm" && !cs2Player.GetCs2Data().soundCommand.TryGetCommand(split_args[1]))
						{
							node.ApendPcm(split_args[1]);
						}
					}

					// A step with no message text is dropped, together with any pcm names gathered
					// for it.
					if(!string.IsNullOrWhiteSpace(node.message))
					{
						node.routeIndex = index;
						node.step = step;
						Log.Add(node);
					}

					block.StepLabel(-1);
				}

				index++;
			}
		}
	}
}

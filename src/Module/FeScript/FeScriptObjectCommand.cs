using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// The object commands of a screen script, each a line "object name args...", where object is
	/// "name", "name[expr]" or "@"; the command runs on every object named, and an object whose
	/// class has no such entry lets it pass. Arguments read as FeScriptMainCommand's do; "get"
	/// and "is" commands write their result into the variable their first argument names.
	/// </summary>
	public class FeScriptObjectCommand : Dictionary<string, Func<FeScriptPlayer, List<FeScriptObject>, string[], WaitStatus>>
	{
		public FeScriptObjectCommand()
		{
			Add("motionparam", Each((player, obj, param) => obj.SetMotionParam(MotionText(param))));
			Add("resetmotionframe", Each((player, obj, param) => obj.ResetMotionFrame(Int(param, 1))));
			Add("clearmotion", Each((player, obj, param) => obj.ClearMotion()));
			Add("motiondelay", Each((player, obj, param) => obj.SetMotionDelay(Int(param, 1))));
			Add("parentobject", Each((player, obj, param) => obj.SetParentObject(FindObject(player, param, 1))));
			Add("applystatus", Each((player, obj, param) => obj.ApplyStatus()));
			Add("disp", Each((player, obj, param) => { obj.Status.IsDisplay = FeScriptMainCommand.Bool(param, 1); obj.ApplyStatus(); }));

			Add("loadimage", Each(LoadImage));
			Add("currentid", Each(SetCurrentID));
			Add("idtable", Each(SetIDTable));
			Add("clone", Each(Clone));
			Add("enable", Each((player, obj, param) => (obj as FeScriptObjectButton)?.Enable(FeScriptMainCommand.Bool(param, 1))));

			Add("range", Each(SetRange));
			Add("position", Each(SetPosition));
			Add("getposition", Each(GetPosition));
			Add("getmax", Each(GetMax));
			Add("isexist", Each((player, obj, param) => { var table = obj as FeScriptObjectBgTable2; if (table != null) FeScriptMainCommand.Store(param, 1, table.IsExist(Int(param, 2), Int(param, 3)) ? 1 : 0); }));
			Add("loadtonetable", Each((player, obj, param) => (obj as FeScriptObjectBgTable2)?.LoadToneTable(Text(param, 1))));

			Add("priority", Each((player, obj, param) => (obj as FeScriptObjectString)?.SetPriority(Int(param, 1))));
			Add("text", Each((player, obj, param) => (obj as FeScriptObjectString)?.SetText(JoinText(param, 1))));
			Add("clear", Each((player, obj, param) => (obj as FeScriptObjectString)?.Clear()));
			Add("draw", Each((player, obj, param) => (obj as FeScriptObjectString)?.Draw()));
			Add("margin", Each((player, obj, param) => (obj as FeScriptObjectString)?.SetMargin(Int(param, 1), Int(param, 2), Int(param, 3), Int(param, 4))));
			Add("textarea", Each((player, obj, param) => (obj as FeScriptObjectString)?.SetTextArea(new Rect(Int(param, 1), Int(param, 2), Int(param, 3), Int(param, 4)))));
			Add("fontsize", Each(SetFontSize));
			Add("rubysize", Each((player, obj, param) => (obj as FeScriptObjectString)?.SetRubySize(Int(param, 1))));
			Add("isdraw", Each((player, obj, param) => { var str = obj as FeScriptObjectString; if (str != null) FeScriptMainCommand.Store(param, 1, str.IsDraw() ? 1 : 0); }));
			Add("skipscroll", Each((player, obj, param) => (obj as FeScriptObjectString)?.SkipScroll()));
			Add("reset", Each((player, obj, param) => (obj as FeScriptObjectString)?.Reset()));
			Add("feed", Each((player, obj, param) => (obj as FeScriptObjectString)?.SetFeed(Int(param, 1), Int(param, 2))));
			Add("enablerubi", Each((player, obj, param) => (obj as FeScriptObjectString)?.EnableRubi(FeScriptMainCommand.Bool(param, 1))));

			Add("play", Each((player, obj, param) => (obj as FeScriptObjectSound)?.Play(Text(param, 1))));
			Add("stop", Each((player, obj, param) => (obj as FeScriptObjectSound)?.Stop()));
		}

		/// <summary>
		/// A handler that runs action on each object of the line; object commands start no wait.
		/// </summary>
		private static Func<FeScriptPlayer, List<FeScriptObject>, string[], WaitStatus> Each(Action<FeScriptPlayer, FeScriptObject, string[]> action)
		{
			return (player, objects, param) =>
			{
				if (objects != null)
				{
					foreach (var obj in objects)
					{
						if (obj != null)
						{
							action(player, obj, param);
						}
					}
				}
				return null;
			};
		}

		private static int Int(string[] param, int index)
		{
			return FeScriptMainCommand.Int(param, index);
		}

		private static string Text(string[] param, int index)
		{
			return FeScriptMainCommand.Text(param, index);
		}

		/// <summary>
		/// A motion line from the motion's name on; a value written #N (or an expression starting
		/// with #) is replaced by its number.
		/// </summary>
		private static string MotionText(string[] param)
		{
			var words = new string[Math.Max(0, param.Length - 1)];
			for (int n = 0; n < words.Length; n++)
			{
				words[n] = param[n + 1].StartsWith("#") ? Int(param, n + 1).ToString() : param[n + 1];
			}
			return string.Join(" ", words);
		}

		/// <summary>
		/// The words from index on as one text; "$strN" in it stands for string variable N.
		/// </summary>
		private static string JoinText(string[] param, int index)
		{
			string text = index == param.Length - 1 ? Text(param, index) : index < param.Length ? string.Join(" ", param, index, param.Length - index) : "";
			return SingletonClass<StringVariable>.Instance.Convert(text);
		}

		private static FeScriptObject FindObject(FeScriptPlayer player, string[] param, int index)
		{
			var found = index < param.Length ? player.FindObjects(param[index]) : null;
			return (found != null && found.Count > 0) ? found[0] : null;
		}

		/// <summary>
		/// "loadimage file"; a BGTABLE2 takes "loadimage row col" and a CHTABLE3 its table ids.
		/// </summary>
		private static void LoadImage(FeScriptPlayer player, FeScriptObject obj, string[] param)
		{
			if (obj is FeScriptObjectBgTable2 bgTable && param.Length >= 3)
			{
				bgTable.LoadImage(Int(param, 1), Int(param, 2));
			}
			else if (obj is FeScriptObjectChTable3 chTable)
			{
				chTable.LoadImage(FeScriptMainCommand.Ints(param, 1) ?? new int[0]);
			}
			else if (obj is FeScriptObjectImage image)
			{
				image.LoadImage(Text(param, 1));
			}
			else if (obj is FeScriptObjectDifImage difImage)
			{
				difImage.LoadImage(Text(param, 1));
			}
		}

		/// <summary>
		/// "currentid index [force]".
		/// </summary>
		private static void SetCurrentID(FeScriptPlayer player, FeScriptObject obj, string[] param)
		{
			bool force = FeScriptMainCommand.Bool(param, 2);
			if (obj is FeScriptObjectImage image)
			{
				image.SetCurrentID(Int(param, 1), force);
			}
			else if (obj is FeScriptObjectDifImage difImage)
			{
				difImage.SetCurrentID(Int(param, 1), force);
			}
		}

		/// <summary>
		/// "idtable index frame".
		/// </summary>
		private static void SetIDTable(FeScriptPlayer player, FeScriptObject obj, string[] param)
		{
			if (obj is FeScriptObjectImage image)
			{
				image.SetIDTable(Int(param, 1), Int(param, 2));
			}
			else if (obj is FeScriptObjectDifImage difImage)
			{
				difImage.SetIDTable(Int(param, 1), Int(param, 2));
			}
		}

		/// <summary>
		/// "clone source": copies an image object of the same kind.
		/// </summary>
		private static void Clone(FeScriptPlayer player, FeScriptObject obj, string[] param)
		{
			var source = FindObject(player, param, 1);
			if (obj is FeScriptObjectImage image)
			{
				image.Clone(source as FeScriptObjectImage);
			}
			else if (obj is FeScriptObjectDifImage difImage)
			{
				difImage.Clone(source as FeScriptObjectDifImage);
			}
		}

		/// <summary>
		/// "range min max wndsize" for a SCROLL2 (and SCROLL), "range min max" for a SLIDER.
		/// </summary>
		private static void SetRange(FeScriptPlayer player, FeScriptObject obj, string[] param)
		{
			if (obj is FeScriptObjectScroll2 scroll)
			{
				scroll.SetRange(Int(param, 1), Int(param, 2), Int(param, 3));
			}
			else if (obj is FeScriptObjectSlider slider)
			{
				slider.SetRange(Int(param, 1), Int(param, 2));
			}
		}

		/// <summary>
		/// "position pos" for a scroll bar or slider, "position x y" for a STRING.
		/// </summary>
		private static void SetPosition(FeScriptPlayer player, FeScriptObject obj, string[] param)
		{
			if (obj is FeScriptObjectScroll2 scroll)
			{
				scroll.SetPosition(Int(param, 1));
			}
			else if (obj is FeScriptObjectSlider slider)
			{
				slider.SetPosition(Int(param, 1));
			}
			else if (obj is FeScriptObjectString str)
			{
				str.SetPosition(new Vector2(Int(param, 1), Int(param, 2)));
			}
		}

		/// <summary>
		/// "getposition var": a scroll bar's or slider's position.
		/// </summary>
		private static void GetPosition(FeScriptPlayer player, FeScriptObject obj, string[] param)
		{
			if (obj is FeScriptObjectScroll2 scroll)
			{
				FeScriptMainCommand.Store(param, 1, scroll.GetPosition());
			}
			else if (obj is FeScriptObjectSlider slider)
			{
				FeScriptMainCommand.Store(param, 1, slider.GetPosition());
			}
		}

		/// <summary>
		/// "getmax var" for a BGTABLE2, "getmax var ids..." for a CHTABLE3.
		/// </summary>
		private static void GetMax(FeScriptPlayer player, FeScriptObject obj, string[] param)
		{
			if (obj is FeScriptObjectBgTable2 bgTable)
			{
				FeScriptMainCommand.Store(param, 1, bgTable.GetMax());
			}
			else if (obj is FeScriptObjectChTable3 chTable)
			{
				FeScriptMainCommand.Store(param, 1, chTable.GetMax(FeScriptMainCommand.Ints(param, 2) ?? new int[0]));
			}
		}

		/// <summary>
		/// "fontsize size", or the five sizes "fontsize ss s m l ll".
		/// </summary>
		private static void SetFontSize(FeScriptPlayer player, FeScriptObject obj, string[] param)
		{
			var str = obj as FeScriptObjectString;
			if (str == null)
			{
				return;
			}
			if (param.Length >= 6)
			{
				str.SetFontSize(Int(param, 1), Int(param, 2), Int(param, 3), Int(param, 4), Int(param, 5));
			}
			else
			{
				str.SetFontSize(Int(param, 1));
			}
		}
	}
}

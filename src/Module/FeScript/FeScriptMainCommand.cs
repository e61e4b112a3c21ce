using System;
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Config;
using DalraDor.Script;
using DalraDor.Value;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// The main commands of a screen script, each a line "name args...": the player's flow
	/// (branches, jumps, calls, waits, the exit code), its children (a screen script, a CS2 scene,
	/// an add-on), the gallery registry, the running scene's system messages, backlog and saves,
	/// the sound volumes and the player's other script entries. A number argument is an
	/// expression; a text argument is taken as written unless it starts with $ or ", when it is
	/// an expression too.
	/// </summary>
	public class FeScriptMainCommand : Dictionary<string, Func<FeScriptPlayer, List<FeScriptObject>, string[], WaitStatus>>
	{
		/// <summary>
		/// Where the add-on prefabs are found: "AddOn/" + the add-on's name.
		/// </summary>
		public const string AddOnPath = "AddOn/";

		public FeScriptMainCommand()
		{
			Add("if", If);
			Add("else", Else);
			Add("endif", (player, objects, param) => { player.ResetIfElseCondition(); return null; });
			Add("jumpcurrenttag", (player, objects, param) => { player.JumpCurrentTag(Text(param, 1)); return null; });
			Add("calltag", (player, objects, param) => { player.CallTag(Text(param, 1), Ints(param, 2)); return player.WaitStatus; });
			Add("exitcode", ExitCode);

			Add("waittime", (player, objects, param) => new WaitStatus((float)Int(param, 1)));
			Add("effect", (player, objects, param) => new WaitStatus(WaitStatus.StatusType.Effect));
			Add("object", WaitObject);
			Add("break", (player, objects, param) => new WaitStatus(WaitStatus.StatusType.Break));

			Add("execfes", (player, objects, param) => { player.BoolChildFeScript(Text(param, 1), Ints(param, 2)); return null; });
			Add("loadscene", LoadScene);
			Add("addon", StartAddOn);
			Add("exit", ExitAddOn);
			Add("exitchildtask", (player, objects, param) => { player.ExitChildTask(); return null; });
			Add("exitchildfestask", (player, objects, param) => { player.ExitChildFesTask(); return null; });
			Add("exitchildkcstask", (player, objects, param) => { player.ExitChildKcsTask(); return null; });

			Add("resetframecounter", (player, objects, param) => { player.ResetFrameCounter(); return null; });
			Add("movecursor", (player, objects, param) => { player.MoveCursor(new Vector2(Int(param, 1), Int(param, 2))); return null; });
			Add("restorecursorposition", (player, objects, param) => { player.RestoreCursorPosition(); return null; });
			Add("messagebox", (player, objects, param) => { player.MessageBox(Int(param, 1), Int(param, 2), Text(param, 3), Text(param, 4)); return null; });
			Add("updateconfig", (player, objects, param) => { player.UpdateConfig(); return null; });
			Add("bgbuttonpriority", (player, objects, param) => { player.SetBGButtonPriority(Int(param, 1)); return null; });

			Add("loadtable", (player, objects, param) => { player.imageRegistTable.LoadTable(Text(param, 1)); return null; });
			Add("registfile", (player, objects, param) => { player.imageRegistTable.RegistFile(Text(param, 1)); return null; });
			Add("registtag", (player, objects, param) => { player.imageRegistTable.RegistTag(Text(param, 1)); return null; });
			Add("isregist", (player, objects, param) => { Store(param, 1, player.imageRegistTable.IsRegist(Text(param, 2)) ? 1 : 0); return null; });
			Add("getregistcount", GetRegistCount);
			Add("getfile", (player, objects, param) => { Store(param, 1, player.imageRegistTable.GetFile(Int(param, 2), Int(param, 3), Int(param, 4)) ?? ""); return null; });

			Add("receivemessage", (player, objects, param) => { ModuleDalraDor2.DalraDor2.cs2Player?.ReceiveMessage(UInt(param, 1), Int(param, 2), Int(param, 3)); return null; });
			Add("getlogcount", (player, objects, param) => { Store(param, 1, LogInfo()?.Log.Count ?? 0); return null; });
			Add("getlog", GetLog);
			Add("save", (player, objects, param) => { ModuleDalraDor2.DalraDor2.cs2Player?.Save(Int(param, 1)); return null; });
			Add("loaddata", LoadData);
			Add("issavedata", (player, objects, param) => { Store(param, 1, SaveData.IsExistSaveData(Int(param, 2)) ? 1 : 0); return null; });
			Add("getsavedata", GetSaveData);
			Add("getthumbnail", GetThumbnail);
			Add("linkgraphic", LinkGraphic);
			Add("volume", (player, objects, param) =>
			{
				SingletonClass<ConfigData>.Instance.Sound.SetVolume(Text(param, 1), null, Int(param, 2) / 100f);
				player.updateSoundConfig = true;
				return null;
			});
			Add("getvolume", (player, objects, param) => { Store(param, 1, (int)Math.Round(SingletonClass<ConfigData>.Instance.Sound.GetVolume(Text(param, 2), null) * 100)); return null; });
		}

		/// <summary>
		/// "if cond" opens a block up to else or endif; "if cond command..." runs the command when
		/// cond holds.
		/// </summary>
		private static WaitStatus If(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			bool condition = IsTrue(Text(param, 1, false));
			player.SeekIf(condition);
			if (condition && param.Length >= 3)
			{
				player.PlayCommand(string.Join(" ", param, 2, param.Length - 2));
				return player.WaitStatus;
			}
			return null;
		}

		/// <summary>
		/// "else" goes past its block when the if's branch ran; "else command..." runs the command
		/// when it did not.
		/// </summary>
		private static WaitStatus Else(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			if (player.SeekElse() == false && param.Length >= 2)
			{
				player.PlayCommand(string.Join(" ", param, 1, param.Length - 1));
				return player.WaitStatus;
			}
			return null;
		}

		/// <summary>
		/// Ends the script with the code its task reports as ExitCode; the rest of the frame is
		/// not run.
		/// </summary>
		private static WaitStatus ExitCode(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			player.scriptTask.SetExitCode(Int(param, 1));
			return new WaitStatus(WaitStatus.StatusType.Break);
		}

		/// <summary>
		/// Waits while any of the named objects moves (or, for a sound, plays).
		/// </summary>
		private static WaitStatus WaitObject(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			var list = new List<FeScriptObject>();
			for (int n = 1; n < param.Length; n++)
			{
				var found = player.FindObjects(param[n]);
				if (found != null)
				{
					list.AddRange(found);
				}
			}
			return new WaitStatus(list);
		}

		/// <summary>
		/// Starts the CS2 scene as the player's child (with no name, the scene the develop tool
		/// selected, GlobalData.sceneSelectFile); _EXITCODE_ shows its exit code once it ends.
		/// Refused while a child runs.
		/// </summary>
		private static WaitStatus LoadScene(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			if (player.childScriptTask != null)
			{
				return null;
			}
			string name = param.Length > 1 ? Text(param, 1) : GlobalData.Instance.sceneSelectFile;
			var task = ModuleDalraDor2.DalraDor2.LoadScene(name) as DalraDor2.TaskCs2Scene;
			if (task == null)
			{
				Debug.LogError("loadscene: cannot load " + name);
				return null;
			}
			// The first page's step data, as a scene loaded by the novel commands takes it.
			task.OnLabelChanged();
			task.GetPlayer().StartScript(player.scriptTask);
			player.ChangeSceneTask(task);
			return null;
		}

		/// <summary>
		/// "addon name params...": instantiates the add-on's prefab, starts it with the params and
		/// makes it the player's child, whose exit code _EXITCODE_ shows. An add-on still held is
		/// ended first.
		/// </summary>
		private static WaitStatus StartAddOn(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			ExitAddOn(player, objects, param);

			string name = Text(param, 1);
			var prefab = Resources.Load<GameObject>(AddOnPath + name);
			var instance = prefab != null ? UnityEngine.Object.Instantiate(prefab) : null;
			var addOn = instance != null ? instance.GetComponent<AddOnGameObject>() : null;
			if (addOn == null)
			{
				if (instance != null)
				{
					UnityEngine.Object.Destroy(instance);
				}
				Debug.LogError("addon: no add-on " + name);
				return null;
			}
			var addOnParam = new string[Math.Max(0, param.Length - 2)];
			for (int n = 0; n < addOnParam.Length; n++)
			{
				addOnParam[n] = Text(param, n + 2);
			}
			addOn.Initialize(addOnParam);
			player.childGameObject = addOn;
			return null;
		}

		/// <summary>
		/// Ends the add-on child and destroys it; _EXITCODE_ goes back to -1.
		/// </summary>
		private static WaitStatus ExitAddOn(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			if (player.childGameObject != null)
			{
				player.childGameObject.Exit();
				UnityEngine.Object.Destroy(player.childGameObject.gameObject);
				player.childGameObject = null;
			}
			return null;
		}

		/// <summary>
		/// The running scene's backlog while its log screen is open; null otherwise.
		/// </summary>
		private static DalraDor2.Cs2LogInfo LogInfo()
		{
			return ModuleDalraDor2.DalraDor2.cs2Player?.GetCs2Data()?.logInfo;
		}

		/// <summary>
		/// "getlog $var index": the text of a backlog line, counted as Cs2Player.GetLogName, the
		/// log voice (0xFFFE0000) and the log return count it: from the last node.
		/// </summary>
		private static WaitStatus GetLog(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			var log = LogInfo();
			var node = log != null ? log.GetNode(log.Log.Count - Int(param, 2) - 1) : null;
			Store(param, 1, node != null ? node.message : "");
			return null;
		}

		/// <summary>
		/// "loaddata no" on a title: reads the save into the engine and makes its scene the
		/// player's child, started at its saved page; _EXITCODE_ shows its exit code once it ends.
		/// Refused while a child runs.
		/// </summary>
		private static WaitStatus LoadData(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			if (player.childScriptTask != null)
			{
				return null;
			}
			int no = Int(param, 1);
			var task = ModuleDalraDor2.DalraDor2.LoadData(no) ? GlobalData.Instance.loadedSceneTask as DalraDor2.TaskCs2Scene : null;
			if (task == null)
			{
				Debug.LogError("loaddata: cannot load " + no);
				return null;
			}
			task.GetPlayer().StartLoadScript(player.scriptTask);
			player.ChangeSceneTask(task);
			return null;
		}

		/// <summary>
		/// "getsavedata $time $message no": a slot's save time ("yyyy/MM/dd HH:mm") and message;
		/// both empty for an empty slot.
		/// </summary>
		private static WaitStatus GetSaveData(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			var data = new SaveData();
			bool open = data.Open(Int(param, 3));
			Store(param, 1, open ? data.GetFileTime().ToString("yyyy/MM/dd HH:mm") : "");
			Store(param, 2, data.GetMessage());
			return null;
		}

		/// <summary>
		/// "getthumbnail image no width height": a slot's thumbnail takes the place of the image
		/// object on its plane, at its position and priority, until the image is loaded again.
		/// </summary>
		private static WaitStatus GetThumbnail(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			var found = param.Length > 1 ? player.FindObjects(param[1]) : null;
			var image = (found != null && found.Count > 0) ? found[0] as FeScriptObjectCImage : null;
			var plane = image != null ? image.Plane as FeScriptObjectPlane : null;
			var data = new SaveData();
			var thumbnail = (plane != null && data.Open(Int(param, 2))) ? data.GetThumbnail(Int(param, 3), Int(param, 4)) : null;
			if (thumbnail == null)
			{
				return null;
			}
			thumbnail.referenceId = image.objectID;
			thumbnail.SetStatusAnchor(image.Status.Anchor);
			thumbnail.SetStatusPosition(image.Status.Position);
			thumbnail.SetStatusColor(image.Status.Color);
			thumbnail.SetStatusDisplay(image.Status.IsDisplay);
			thumbnail.UpdateStatus();
			plane.LinkGraphic(thumbnail, image.Priority);
			return null;
		}

		/// <summary>
		/// "linkgraphic image id alpha": the graphic lent to the script as reference id (the message
		/// window's face picture) is shown on the image object's plane, at its position and priority,
		/// at the alpha.
		/// </summary>
		private static WaitStatus LinkGraphic(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			var found = param.Length > 1 ? player.FindObjects(param[1]) : null;
			var image = (found != null && found.Count > 0) ? found[0] as FeScriptObjectCImage : null;
			var plane = image != null ? image.Plane as FeScriptObjectPlane : null;
			var graphic = player.GetReferenceGraphic(Int(param, 2));
			if (plane == null || graphic == null)
			{
				return null;
			}
			Color32 color = image.Status.Color;
			graphic.SetStatusAnchor(image.Status.Anchor);
			graphic.SetStatusPosition(image.Status.Position);
			graphic.SetStatusColor(new Color32(color.r, color.g, color.b, (byte)Int(param, 3)));
			graphic.SetStatusDisplay(true);
			graphic.UpdateStatus();
			plane.LinkGraphic(graphic, image.Priority);
			return null;
		}

		/// <summary>
		/// "getregistcount var tag": a number takes the tag by its index in the table.
		/// </summary>
		private static WaitStatus GetRegistCount(FeScriptPlayer player, List<FeScriptObject> objects, string[] param)
		{
			string tag = Text(param, 2);
			int index;
			Store(param, 1, int.TryParse(tag, out index) ? player.imageRegistTable.GetRegistCount(index) : player.imageRegistTable.GetRegistCount(tag));
			return null;
		}

		/// <summary>
		/// The value of the expression: a bool, a non-zero number or a non-empty text holds.
		/// </summary>
		internal static bool IsTrue(string expression)
		{
			string result;
			if (string.IsNullOrEmpty(expression) || SingletonClass<VariableData>.Instance.CalcExpression(expression, out result) == false)
			{
				return false;
			}
			var value = SingletonClass<VariableData>.Instance.ResultValue;
			bool b;
			int i;
			if (value.GetBool(out b))
			{
				return b;
			}
			if (value.GetInt(out i))
			{
				return i != 0;
			}
			return value.Type == ValueBase.ValueType.String && value.ToString().Length > 0;
		}

		/// <summary>
		/// The number argument at index (0 when it is missing).
		/// </summary>
		internal static int Int(string[] param, int index)
		{
			return index < param.Length ? FeScriptObjectManager.ToInt(param[index]) : 0;
		}

		/// <summary>
		/// The number arguments from index on; null when there are none.
		/// </summary>
		internal static int[] Ints(string[] param, int index)
		{
			if (index >= param.Length)
			{
				return null;
			}
			var values = new int[param.Length - index];
			for (int n = 0; n < values.Length; n++)
			{
				values[n] = Int(param, index + n);
			}
			return values;
		}

		/// <summary>
		/// An unsigned number argument, written in decimal, as 0x and hex digits, or as an
		/// expression.
		/// </summary>
		internal static uint UInt(string[] param, int index)
		{
			uint value;
			string text = index < param.Length ? param[index] : "0";
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && uint.TryParse(text.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out value))
			{
				return value;
			}
			return uint.TryParse(text, out value) ? value : (uint)Int(param, index);
		}

		/// <summary>
		/// The text argument at index ("" when missing); one starting with $ or " is evaluated.
		/// </summary>
		internal static string Text(string[] param, int index, bool evaluate = true)
		{
			if (index >= param.Length)
			{
				return "";
			}
			string text = param[index];
			string result;
			if (evaluate && (text.StartsWith("$") || text.StartsWith("\"")) && SingletonClass<VariableData>.Instance.CalcExpression(text, out result))
			{
				return result;
			}
			return text;
		}

		internal static bool Bool(string[] param, int index)
		{
			return index < param.Length && IsTrue(param[index]);
		}

		/// <summary>
		/// Writes a result into the variable the argument at index names (#N, $N or _NAME_).
		/// </summary>
		internal static void Store(string[] param, int index, int value)
		{
			string result;
			if (index < param.Length)
			{
				SingletonClass<VariableData>.Instance.CalcExpression(param[index] + "=" + value, out result);
			}
		}

		internal static void Store(string[] param, int index, string value)
		{
			string result;
			if (index < param.Length)
			{
				SingletonClass<VariableData>.Instance.CalcExpression(param[index] + "=\"" + value + "\"", out result);
			}
		}
	}
}

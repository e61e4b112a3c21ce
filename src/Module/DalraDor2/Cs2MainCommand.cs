/*
 * Builds the top-level command table, in which each handler is chosen by a line's first word.
 * Handlers read the line's words through Word and Int and call the graphic, sound, effect-plane,
 * motion or flow systems. Graphic and epl lines go on to sub-tables chosen by their third word,
 * sound lines to the sound table chosen by their second. Handlers look up the player and its data
 * through the module on every call and keep neither. Commands that start a flow set a zero wait,
 * so the flow takes over from the next frame.
 */
using System;
using System.Collections.Generic;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Module.Setting;
using DalraDor.Script;
using DalraDor.Value;
using DalraDor.Wait;
using UnityEngine;
using static DalraDor.Module.DalraDor2.Cs2CommandTable;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// The CS2 command vocabulary (Cs2Data.mainCommand). A graphic line is
	/// "type index command args…" ("cg 1 load ev01"), a sound line "type command index args…"
	/// through Cs2SoundCommand; the other commands drive the scene's flows. Times are in milliseconds,
	/// scales and blends in percent.
	/// </summary>
	public static class Cs2MainCommand
	{
		/// <summary>
		/// Read on each call, so a handler uses whatever player the module holds when the line
		/// runs.
		/// </summary>
		private static Cs2Player Player
		{
			get { return ModuleDalraDor2.DalraDor2.cs2Player; }
		}

		private static Cs2Data Data
		{
			get { return Player.GetCs2Data(); }
		}

		public static Cs2CommandTable Create(Cs2CommandTable soundCommand)
		{
			var table = new Cs2CommandTable();
			Cs2CommandTable graphicCommand = CreateGraphicCommand();
			// All graphic types share one sub-table, and Play(model, 2) picks its command by the
			// third word: "cg 1 load ev01" runs "load" with index 1.
			foreach (GraphicType type in new[] { GraphicType.Bg, GraphicType.Cg, GraphicType.Eg, GraphicType.Fg, GraphicType.Fw, GraphicType.Md })
			{
				table.Add(type.NameString(), model => graphicCommand.Play(model, 2));
			}
			foreach (SoundType type in new[] { SoundType.Bgm, SoundType.Se })
			{
				// Play(model, 1) picks by the second word, as in "bgm play 0".
				table.Add(type.NameString(), model => soundCommand.Play(model, 1));
			}
			// "pcm name" plays a voice; "pcm command index …" is a sound line.
			table.Add(SoundType.Pcm.NameString(), model =>
			{
				// A false result means the second word is no sound command, so that word is taken
				// as a voice name.
				if (!soundCommand.Play(model, 1))
				{
					Cs2SoundCommand.PlayVoice(model, Word(model, 1));
				}
			});

			// Milliseconds to sixtieths of a second: "wait 500" gives 500 * 60 / 1000 = 30. The
			// product is taken in int before the float divide.
			table.Add("wait", model => model.WaitStatus.SetTime(Int(model, 1) * 60 / 1000f));
			table.Add("waitfx", model => model.WaitStatus.Set(WaitStatus.StatusType.Effect));
			// Without an index, the wait is set on the string "-1".
			table.Add("waitse", model => model.WaitStatus.Set(WaitStatus.StatusType.Se, Int(model, 1, -1).ToString()));
			table.Add("sel", Select);
			// Both spellings share one handler.
			table.Add("fex", FeScript);
			table.Add("fex2", FeScript);
			table.Add("movie", Movie);
			table.Add("jump", model =>
			{
				// A scene that cannot be loaded is logged, and this scene ends as "end" ends it.
				if (!model.NovelCommand.LoadScene(Word(model, 1)))
				{
					foreach (string error in ModuleDalraDor2.DalraDor2.ScriptModelScene.Errors)
					{
						Debug.LogError(error);
					}
					End(model);
					return;
				}
				// The new scene's commands are queued on the next frame.
				model.WaitStatus.SetTime(0);
			});
			table.Add("call", model => model.NovelCommand.CallLabel(Word(model, 1)));
			table.Add("end", End);
			// Ends the scene only in kaisou play mode; otherwise the line does nothing.
			table.Add("end_of_kaisou", model =>
			{
				if (Data.playModeKaisou)
				{
					End(model);
				}
			});
			table.Add("kaisou", model => Player.ChangeKaisouMode());
			table.Add("autoface", model =>
			{
				// An optional third word loads a name table before the second word turns auto face
				// on (non-zero) or off.
				if (Word(model, 2) != null)
				{
					Data.nameTable.LoadTable(Word(model, 2));
				}
				Data.autoFace = Int(model, 1) != 0;
			});
			table.Add("wnd", model =>
			{
				// Selects a window set by name, then rebuilds the window for the player's current
				// mode.
				Data.wndInfo.SetCurrentSetName(Word(model, 1));
				Data.messageWindow.ChangeWindow(Player.GetCurrentMode(Data));
			});
			Cs2CommandTable eplCommand = CreateEplCommand();
			// Effect planes use the same "type index command" layout, in their own sub-table.
			table.Add(GraphicType.Epl.NameString(), model => eplCommand.Play(model, 2));
			// Screen transitions: "rwipe frames near mask", "rdraw frames near",
			// "rfmos|rwmos frames size mode near"; frames at 60 fps, near a plane priority.
			table.Add("rwipe", model => (Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.RWIPE) as GlobalMotionRwipe)?.Start(Int(model, 1), Int(model, 2), Word(model, 3)));
			table.Add("rdraw", model => (Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.RDRAW) as GlobalMotionRdraw)?.Start(Int(model, 1), Int(model, 2)));
			table.Add("rfmos", model => (Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.RFMOS) as GlobalMotionFMosaic)?.Start(Int(model, 1), Int(model, 2), Int(model, 3), Int(model, 4)));
			table.Add("rwmos", model => (Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.RWMOS) as GlobalMotionWMosaic)?.Start(Int(model, 1), Int(model, 2), Int(model, 3), Int(model, 4)));
			// "particle index name texture count priority plane [param …]", "particle index stop".
			table.Add("particle", Particle);
			// A missing second word is passed as an empty string.
			table.Add("python", model => SingletonClass<PythonManager>.Instance.Run(Word(model, 1), Word(model, 2, "")));
			table.Add("frameon", model => PushFlow(model, Cs2FlowManager.Flow.FrameOn));
			table.Add("frameoff", model => PushFlow(model, Cs2FlowManager.Flow.FrameOff));
			return table;
		}

		/// <summary>
		/// Returns the pushed flow so that a caller can configure it before the flow runs.
		/// </summary>
		private static Cs2FlowBase PushFlow(NovelCommandModel model, Cs2FlowManager.Flow flow)
		{
			// The flow runs from the next frame on, in place of the scene.
			model.WaitStatus.SetTime(0);
			return Player.flowManager.PushFlow(flow);
		}

		private static void End(NovelCommandModel model)
		{
			Player.Quit();
			// After Quit, the command wait is marked Quit.
			model.WaitStatus.Set(WaitStatus.StatusType.Quit);
		}

		/// <summary>
		/// "sel text next [text next …]": the window set's choice screen shows the texts, and the
		/// chosen one loads its scene.
		/// </summary>
		private static void Select(NovelCommandModel model)
		{
			var selectParam = new List<Cs2Player.SelectParam>();
			// Words after "sel" are read in pairs. "sel A a B b" gives choices 0 and 1, and an
			// unpaired last word is dropped.
			for (int i = 1; i + 1 < model.Param.Length; i += 2)
			{
				selectParam.Add(new Cs2Player.SelectParam { no = selectParam.Count, str = model.Param[i], next = model.Param[i + 1] });
			}
			Data.selectParam = selectParam;
			WndInfo.WndSet set = Data.wndInfo.GetCurrentSet();
			// With no current window set, no choice script is named, and the Select flow gets a
			// null file name.
			Data.playFesFileName = set != null ? set.Fselect.script : null;
			PushFlow(model, Cs2FlowManager.Flow.Select);
		}

		/// <summary>
		/// "fex script [int …]": a FeScript screen over the scene, with its start-up ints.
		/// </summary>
		private static void FeScript(NovelCommandModel model)
		{
			Data.playFesFileName = Word(model, 1);
			// The ints start at the third word: "fex menu 3 7" gives {3, 7}, and a bare "fex menu"
			// gives an empty array.
			var initParam = new int[Math.Max(0, model.Param.Length - 2)];
			for (int i = 0; i < initParam.Length; i++)
			{
				initParam[i] = Int(model, i + 2);
			}
			(PushFlow(model, Cs2FlowManager.Flow.FeScript) as Cs2FlowFeScript)?.SetInitParam(initParam);
		}

		/// <summary>
		/// "movie file [cancel]": cancel bits 1 cancel key, 2 decide key (both by default).
		/// </summary>
		private static void Movie(NovelCommandModel model)
		{
			Data.playMovieFileName = Word(model, 1);
			Data.playMovieCancelFlag = Int(model, 2, 3);
			PushFlow(model, Cs2FlowManager.Flow.Movie);
		}

		private static void Particle(NovelCommandModel model)
		{
			GlobalMotionManager manager = Data.globalMotionManager;
			int index = Int(model, 1);
			// "particle 2 stop" ends particle 2 without creating anything.
			if (Word(model, 2) == "stop")
			{
				manager.TerminateParticle(index);
				return;
			}
			// Extra values start at the eighth word. They are read as ints and kept as floats, so
			// a nine-word line gives two.
			var param = new float[Math.Max(0, model.Param.Length - 7)];
			for (int i = 0; i < param.Length; i++)
			{
				// The plane word, word 7, defaults to -1 when missing.
				param[i] = Int(model, i + 7);
			}
			(manager.CreateMotion(GlobalMotionManager.MotionType.PARTICLE, index) as GlobalMotionParticle)?.Start(Word(model, 2), Word(model, 3), Int(model, 4), Int(model, 5), Int(model, 6, -1), param);
		}

		private static string GraphicKey(NovelCommandModel model)
		{
			// The index goes through Int, so the key always carries it as a plain number, as in
			// "cg 1".
			return model.Param[0] + " " + Int(model, 1);
		}

		/// <summary>
		/// Two values set x and y and keep z; three set all.
		/// </summary>
		private static void SetVector(NovelCommandModel model, Action<string, Vector3> set, Action<string, VectorMask> setMask, float scale = 1f)
		{
			Vector3 value = new Vector3(Int(model, 3), Int(model, 4), Int(model, 5)) * scale;
			// Type, index and command come before the values, so six words mean three values.
			// Scale passes 0.01, so "scale 50 50" becomes 0.5 on x and y.
			if (model.Param.Length >= 6)
			{
				set(GraphicKey(model), value);
			}
			else
			{
				setMask(GraphicKey(model), new VectorMask(value));
			}
		}

		private static Cs2CommandTable CreateGraphicCommand()
		{
			GraphicController graphic = SingletonClass<GraphicController>.Instance;
			var table = new Cs2CommandTable();
			table.Add("load", model =>
			{
				string file = Word(model, 3);
				graphic.CommandLoad(GraphicKey(model), file);
				// A picture the game lists for its gallery counts as seen once it is shown.
				if (SingletonClass<ConfigData>.Instance.systemSetting.IsRegistrationImage(file))
				{
					SingletonClass<GlobalData>.Instance.alreadyViewedImageList.Regist(file);
				}
			});
			table.Add("preload", model => graphic.CommandPreLoad(GraphicKey(model), Word(model, 3)));
			table.Add("create", model => graphic.CommandCreate(GraphicKey(model)));
			table.Add("remove", model => graphic.CommandRemove(GraphicKey(model)));
			table.Add("clear", model => graphic.CommandClear(GraphicKey(model)));
			table.Add("base", model => SetVector(model, graphic.CommandBase, graphic.CommandBase));
			table.Add("position", model => SetVector(model, graphic.CommandPosition, graphic.CommandPosition));
			table.Add("scale", model => SetVector(model, graphic.CommandScale, graphic.CommandScale, 0.01f));
			table.Add("shift", model => SetVector(model, graphic.CommandShift, graphic.CommandShift));
			// Percent to a fraction; a missing value gives 100, that is 1.0.
			table.Add("blend", model => graphic.CommandBlend(GraphicKey(model), Int(model, 3, 100) / 100f));
			// A missing flag counts as 1, so a bare "disp" shows the graphic.
			table.Add("disp", model => graphic.CommandDisp(GraphicKey(model), Int(model, 3, 1) != 0));
			// Milliseconds to seconds: 500 becomes 0.5.
			table.Add("delay", model => graphic.CommandDelay(GraphicKey(model), Int(model, 3) / 1000f));
			table.Add("get", model => graphic.CommandGet(GraphicKey(model), Word(model, 3)));
			// The other key is built from the fourth and fifth words, as in "cg 2".
			table.Add("clone", model => graphic.CommandClone(GraphicKey(model), Word(model, 3) + " " + Int(model, 4)));
			// Every word from the fourth on is joined back into one motion string; with none, the
			// string is empty.
			table.Add("motion", model => graphic.CommandMotion(GraphicKey(model), string.Join(" ", model.Param, 3, Math.Max(0, model.Param.Length - 3))));
			table.Add("targetlayer3d", model => graphic.CommandTargetLayer3D(GraphicKey(model)));
			table.Add("targetlayer2d", model => graphic.CommandTargetLayer2D(GraphicKey(model)));
			// A missing or negative plane number passes null; otherwise it passes the key "pl N".
			table.Add("pl", model => graphic.CommandPl(GraphicKey(model), Int(model, 3, -1) < 0 ? null : "pl " + Int(model, 3)));
			table.Add("stop", model => graphic.CommandStop(GraphicKey(model)));
			// Red, green, blue and alpha (255 by default), then a size from words 8 and 9. The
			// byte casts wrap, so 300 becomes 44.
			table.Add("colorbox", model => graphic.CommandColorBox(GraphicKey(model),
				new Color32((byte)Int(model, 3), (byte)Int(model, 4), (byte)Int(model, 5), (byte)Int(model, 6, 255)),
				new Vector2(Int(model, 7), Int(model, 8))));
			// Words 4 to 6 give the tone, and word 7 is passed on as a flag, true when non-zero.
			table.Add("tone", model => graphic.CommandTone(GraphicKey(model), Tone(model), Int(model, 6) != 0));
			table.Add("pretone", model => graphic.CommandPreTone(GraphicKey(model), Tone(model)));
			table.Add("mode", model =>
			{
				CsGraphic.ColorMode mode;
				// A ColorMode name in any letter case is accepted; otherwise the word is read as
				// the mode's number.
				if (!Enum.TryParse(Word(model, 3), true, out mode))
				{
					mode = (CsGraphic.ColorMode)Int(model, 3);
				}
				graphic.CommandMode(GraphicKey(model), mode);
			});
			table.Add("blur", model => graphic.CommandBlur(GraphicKey(model), Int(model, 3, 100) / 100f));
			// attr and attpos write the attribute into int variables from #var on.
			table.Add("attr", model =>
			{
				int x, y, width, height, color;
				graphic.CommandAttr(GraphicKey(model), Int(model, 3), out x, out y, out width, out height, out color);
				// Word 5 is "#N": "cg 1 attr 0 #10" writes x, y, width, height and color into ints
				// 10 to 14.
				SetVariables(int.Parse(Word(model, 4).TrimStart('#')), x, y, width, height, color);
			});
			table.Add("attpos", model =>
			{
				int x, y;
				graphic.CommandAttpos(GraphicKey(model), Int(model, 3), out x, out y);
				// Writes x and y into ints N and N+1.
				SetVariables(int.Parse(Word(model, 4).TrimStart('#')), x, y);
			});
			return table;
		}

		/// <summary>
		/// "epl index command args…": the Effekseer effect planes.
		/// </summary>
		private static Cs2CommandTable CreateEplCommand()
		{
			EplPlaneController epl = SingletonClass<EplPlaneController>.Instance;
			var table = new Cs2CommandTable();
			// Word 5 is passed as a flag, true when non-zero, and word 6 as an int.
			table.Add("load", model => epl.CommandLoad(GraphicKey(model), Word(model, 3), Int(model, 4) != 0, Int(model, 5)));
			table.Add("preload", model => epl.CommandPreLoad(GraphicKey(model), Word(model, 3), Int(model, 4) != 0, Int(model, 5)));
			table.Add("createempty", model => epl.CommandCreateEmpty(GraphicKey(model)));
			table.Add("remove", model => epl.CommandRemove(GraphicKey(model)));
			table.Add("clear", model => epl.CommandClear(GraphicKey(model)));
			table.Add("base", model => SetVector(model, epl.CommandBase, epl.CommandBase));
			table.Add("position", model => SetVector(model, epl.CommandPosition, epl.CommandPosition));
			table.Add("scale", model => SetVector(model, epl.CommandScale, epl.CommandScale, 0.01f));
			table.Add("shift", model => SetVector(model, epl.CommandShift, epl.CommandShift));
			table.Add("rotate", model => SetVector(model, epl.CommandRotate, epl.CommandRotate));
			table.Add("blend", model => epl.CommandBlend(GraphicKey(model), Int(model, 3, 100) / 100f));
			table.Add("disp", model => epl.CommandDisp(GraphicKey(model), Int(model, 3, 1) != 0));
			table.Add("delay", model => epl.CommandDelay(GraphicKey(model), Int(model, 3) / 1000f));
			table.Add("get", model => epl.CommandGet(GraphicKey(model), Word(model, 3)));
			table.Add("clone", model => epl.CommandClone(GraphicKey(model), Word(model, 3) + " " + Int(model, 4)));
			table.Add("motion", model => epl.CommandMotion(GraphicKey(model), string.Join(" ", model.Param, 3, Math.Max(0, model.Param.Length - 3))));
			table.Add("stop", model => epl.CommandStop(GraphicKey(model)));
			// Speed in percent: 50 becomes 0.5, and a missing value gives 1.0.
			table.Add("speed", model => epl.CommandSpeed(GraphicKey(model), Int(model, 3, 100) / 100f));
			table.Add("priority", model => epl.CommandPriority(GraphicKey(model)));
			table.Add("color", model => epl.CommandColor(GraphicKey(model)));
			// The blend mode is given by number and cast to the enum with no range check.
			table.Add("blendmode", model => epl.CommandBlendMode(GraphicKey(model), (CsPlaneBase.BlendMode)Int(model, 3)));
			return table;
		}

		/// <summary>
		/// "r g b" of a tone line, 0 to 255 each.
		/// </summary>
		private static Color Tone(NovelCommandModel model)
		{
			// Each channel defaults to 100, the same as Cs2Data.currentTone. The Color32 becomes a
			// Color, so 100 turns into 100/255.
			return new Color32((byte)Int(model, 3, 100), (byte)Int(model, 4, 100), (byte)Int(model, 5, 100), 255);
		}

		private static void SetVariables(int index, params int[] values)
		{
			// The values go into consecutive int variables from index on, in the order they are
			// passed.
			Variable<int> variable = SingletonClass<VariableData>.Instance.Data.IntVariable;
			for (int i = 0; i < values.Length; i++)
			{
				variable[index + i] = values[i];
			}
		}
	}
}

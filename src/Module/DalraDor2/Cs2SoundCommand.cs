using DalraDor.Controller;
using static DalraDor.Module.DalraDor2.Cs2CommandTable;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// The sound lines of the CS2 vocabulary (Cs2Data.soundCommand): "bgm command index args…",
	/// the same for se and pcm (the command comes second, so the backlog tells a voice line
	/// "pcm name" from a sound line). Times are in milliseconds, volumes in percent. While a jump runs
	/// through read lines, looping sounds are only preloaded and the others skipped; the jump's
	/// end plays what was preloaded.
	/// </summary>
	public static class Cs2SoundCommand
	{
		private static SoundController Sound
		{
			get { return SingletonClass<SoundController>.Instance; }
		}

		private static string Key(NovelCommandModel model)
		{
			return model.Param[0] + " " + Int(model, 2);
		}

		public static Cs2CommandTable Create()
		{
			var table = new Cs2CommandTable();
			table.Add("load", model =>
			{
				bool loop = Int(model, 4) != 0;
				if (!model.NovelCommand.modeJump)
				{
					Sound.CommandLoad(Key(model), Word(model, 3), loop);
				}
				else if (loop)
				{
					Sound.CommandPreLoad(Key(model), Word(model, 3), loop);
				}
			});
			table.Add("preload", model => Sound.CommandPreLoad(Key(model), Word(model, 3), Int(model, 4) != 0));
			table.Add("play", model =>
			{
				if (!model.NovelCommand.modeJump)
				{
					Sound.CommandPlay(Key(model));
				}
			});
			table.Add("stop", model => Sound.CommandStop(Key(model), Int(model, 3) / 1000f));
			table.Add("fade", model => Sound.CommandFade(Key(model), Int(model, 3) / 1000f));
			table.Add("vol", model => Sound.CommandVol(Key(model), Int(model, 3, 100) / 100f));
			table.Add("loop", model => Sound.CommandLoop(Key(model), Int(model, 3) != 0));
			table.Add("clear", model => Sound.CommandClear(Key(model)));
			return table;
		}

		/// <summary>
		/// "pcm name": the line's voice, on the first free pcm slot; the first voice of a page
		/// stops the page before's.
		/// </summary>
		public static void PlayVoice(NovelCommandModel model, string name)
		{
			Cs2Data cs2Data = ModuleDalraDor2.DalraDor2.cs2Player.GetCs2Data();
			NovelCommand novelCommand = model.NovelCommand;
			novelCommand.IncludingVoice = true;
			novelCommand.currentVoiceList.Add(name);
			if (novelCommand.modeJump)
			{
				return;
			}
			if (cs2Data.firstPcmPlay)
			{
				Sound.CommandClearAll(SoundType.Pcm);
				cs2Data.firstPcmPlay = false;
			}
			for (int i = 0; i < SoundType.Pcm.MaxCount(); i++)
			{
				string key = SoundType.Pcm.NameString() + " " + i;
				if (!Sound.CommandIsPlay(key))
				{
					Sound.CommandLoad(key, name, false);
					Sound.CommandPlay(key);
					return;
				}
			}
		}
	}
}

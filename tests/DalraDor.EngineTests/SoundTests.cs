using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Sound;
using NVorbis;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// Channels of AudioManager on the game's sounds: bgm01 (11025 Hz mono, 2 s, loop points 5512
	/// and 22050 in LoopPoint.json), the voices v0001 (1 s) and v0002, the script %v_pair and
	/// SoundConfig (bgm vpratio 0.5).
	/// </summary>
	public class SoundTests
	{
		private static AudioSource Source(string name)
		{
			foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
			{
				if (source.gameObject.name == name)
				{
					return source;
				}
			}
			return null;
		}

		/// <summary>
		/// The volume set on the mixer for a channel (AudioManager writes 20 ln v there); the
		/// stand-in mixer keeps it in a private table, as nothing in the project reads it back.
		/// </summary>
		private static double Mixer(string name)
		{
			var field = typeof(AudioMixer).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance);
			var values = (Dictionary<string, float>)field.GetValue(AudioManager.Instance.audioMixer);
			return Math.Pow(10, values[name] / 20);
		}

		/// <summary>
		/// Adds to the clip's PCM reader callback a second one that keeps what the source pulls.
		/// </summary>
		private static List<float> Tap(AudioClip clip)
		{
			var pulled = new List<float>();
			var field = typeof(AudioClip).GetField("reader", BindingFlags.NonPublic | BindingFlags.Instance);
			var reader = (AudioClip.PCMReaderCallback)field.GetValue(clip);
			field.SetValue(clip, reader + (data => pulled.AddRange(data)));
			return pulled;
		}

		/// <summary>
		/// The sound files open in AudioManager's file manager.
		/// </summary>
		private static IDictionary OpenFiles()
		{
			object manager = typeof(AudioManager).GetField("soundFileManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AudioManager.Instance);
			return (IDictionary)typeof(SoundFileManager).GetField("soundList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
		}

		private static float[] Decode(string file, int start, int count)
		{
			using (var reader = new VorbisReader(Path.Combine(Engine.GameFolder, "DalraDor", "sound", file)))
			{
				if (start > 0)
				{
					reader.SamplePosition = start;
				}
				var samples = new float[count];
				reader.ReadSamples(samples, 0, count);
				return samples;
			}
		}

		private static int FramesWhile(Func<bool> condition)
		{
			int frames = 0;
			while (condition() && frames < 600)
			{
				Engine.Frames(1);
				frames++;
			}
			return frames;
		}

		/// <summary>
		/// 200 frames pull 36600 samples: the file up to its loop end, then on from the loop start
		/// (as the decoder gives it from there), with no sample lost at the seam.
		/// </summary>
		[Fact]
		public void ABgmPullsItsSamplesFrameByFrameAndWrapsFromItsLoopEndToItsLoopStart()
		{
			Engine.Start();
			var audio = AudioManager.Instance;
			int id = audio.Open("bgm", "bgm01", "bgm", true);
			try
			{
				Assert.True(audio.Play(id));
				List<float> pulled = Tap(Source("bgm : bgm01").clip);
				Engine.Frames(200);

				Assert.Equal(Decode("bgm/bgm01.ogg", 0, 22050), pulled.GetRange(0, 22050));
				Assert.Equal(Decode("bgm/bgm01.ogg", 5512, pulled.Count - 22050), pulled.GetRange(22050, pulled.Count - 22050));
				Assert.True(audio.IsPlay(id));
			}
			finally
			{
				audio.Close(id);
				Engine.Frames(1);
			}
		}

		/// <summary>
		/// %v_pair: "play v0001, wait 0" holds until v0001 has ended; "play v0002 80, fade 0.5 40"
		/// goes from 0.8 to 0.4 in 30 frames; the last "wait 0" ends the script, and the channel
		/// with it.
		/// </summary>
		[Fact]
		public void AnAudioScriptWaitsForEachSoundAndFadesItsVolume()
		{
			Engine.Start();
			var audio = AudioManager.Instance;
			int id = audio.Open("pcm", "%v_pair", "pcm");
			try
			{
				Assert.True(audio.Play(id));
				AudioSource source = Source("pcm : v_pair");
				Assert.Equal(("v0001", 1f), (source.clip.name, source.volume));

				Assert.InRange(FramesWhile(() => source.clip.name == "v0001"), 61, 600);
				Assert.Equal(("v0002", 0.8f), (source.clip.name, source.volume));
				Engine.Frames(15);
				Assert.Equal(0.6f, source.volume, 3);
				Engine.Frames(20);
				Assert.Equal(0.4f, source.volume, 3);

				FramesWhile(() => audio.IsPlay(id));
				Engine.Frames(1);
				Assert.Null(Source("pcm : v_pair"));
			}
			finally
			{
				audio.Close(id);
				Engine.Frames(1);
			}
		}

		/// <summary>
		/// %loops, "while 2" over v0001 on its first line and "while 2" over v0002 right after it:
		/// its voices, all in while bodies, lower the BGM as a voice does, and each plays twice,
		/// also when the script is stopped and played again, each file open only while it plays.
		/// </summary>
		[Fact]
		public void AnAudioScriptRepeatsEachCountedWhileAndIsAVoiceByItsWhileBodies()
		{
			Engine.Start();
			System.IO.File.WriteAllText(Path.Combine(Engine.GameFolder, "DalraDor", "sound", "script", "loops.txt"),
				"while 2\nplay v0001\nwait 0\nend\nwhile 2\nplay v0002\nwait 0\nend\n");
			var audio = AudioManager.Instance;
			int open = OpenFiles().Count;
			int bgm = audio.Open("bgm", "bgm01", "bgm", true);
			int id = audio.Open("pcm", "%loops", "pcm");
			try
			{
				audio.Play(bgm);
				Assert.True(audio.Play(id));
				Engine.Frames(15);
				Assert.Equal(0.5, Mixer("bgm"), 3);

				audio.Stop(id);
				Assert.True(audio.Play(id));
				var clips = new List<AudioClip>();
				FramesWhile(() =>
				{
					AudioClip clip = Source("pcm : loops")?.clip;
					if (clip != null && !clips.Contains(clip))
					{
						clips.Add(clip);
					}
					return audio.IsPlay(id);
				});
				Assert.Equal(new[] { "v0001", "v0001", "v0002", "v0002" }, clips.Select(clip => clip.name));
				// The script has ended and closed its channel: only the BGM is open.
				Assert.Equal(open + 1, OpenFiles().Count);
			}
			finally
			{
				audio.Close(bgm);
				audio.Close(id);
				Engine.Frames(1);
			}
		}

		/// <summary>
		/// se01 (0.3 s, no loop points) opened to play once, then switched to loop: it plays on past
		/// its end, and closing its channel drops its file from the file manager.
		/// </summary>
		[Fact]
		public void AnSeSwitchedToLoopPlaysOnPastItsEndAndItsChannelReleasesItsFile()
		{
			Engine.Start();
			var audio = AudioManager.Instance;
			int open = OpenFiles().Count;
			int id = audio.Open("se", "se01", "se");
			try
			{
				Assert.True(audio.Play(id));
				audio.Loop(id, true);
				Assert.True(Task.Run(() => Engine.Frames(60)).Wait(10000));
				Assert.True(audio.IsPlay(id));
			}
			finally
			{
				audio.Close(id);
				Engine.Frames(1);
			}
			Assert.Equal(open, OpenFiles().Count);
		}

		/// <summary>
		/// A channel plays at its label's config volume (bgm set to 0.8, pcm to 0.5); while a voice
		/// plays, the BGM fades in 0.25 s to its vpratio 0.5, the voice itself (vpratio 1) stays,
		/// and the BGM comes back to its config volume once the voice has ended.
		/// </summary>
		[Fact]
		public void AChannelPlaysAtItsConfigVolumeAndAVoiceLowersTheBgmByItsRatio()
		{
			Engine.Start();
			var audio = AudioManager.Instance;
			SoundConfig config = ConfigData.Instance.Sound;
			float volume = config.GetVolume("pcm", null);
			float bgmVolume = config.GetVolume("bgm", null);
			config.SetVolume("pcm", null, 0.5f);
			config.SetVolume("bgm", null, 0.8f);
			int bgm = audio.Open("bgm", "bgm01", "bgm", true);
			int voice = audio.Open("pcm", "v0001", "pcm");
			try
			{
				audio.Play(bgm);
				Engine.Frames(1);
				Assert.Equal(0.8, Mixer("bgm"), 3);

				audio.Play(voice);
				Assert.Equal(0.5, Mixer("pcm"), 3);
				Engine.Frames(15);
				Assert.Equal(0.5, Mixer("bgm"), 3);
				Assert.Equal(0.5, Mixer("pcm"), 3);

				FramesWhile(() => audio.IsPlay(voice));
				Engine.Frames(15);
				Assert.Equal(0.8, Mixer("bgm"), 3);
			}
			finally
			{
				config.SetVolume("pcm", null, volume);
				config.SetVolume("bgm", null, bgmVolume);
				audio.Close(bgm);
				audio.Close(voice);
				Engine.Frames(1);
			}
		}

		/// <summary>
		/// The scene's "bgm stop 0 500" as the scene runs it (SoundController.Update and
		/// CheckAutoClose each frame): the volume falls in a line over 0.5 s, then the slot and its
		/// channel are closed.
		/// </summary>
		[Fact]
		public void AStopWithAFadeLowersTheVolumeThenClosesTheChannel()
		{
			Engine.Start();
			var sound = SoundController.Instance;
			Action frame = () =>
			{
				sound.Update(Time.deltaTime);
				sound.CheckAutoClose();
				Engine.Frames(1);
			};
			try
			{
				sound.CommandLoad("bgm 0", "bgm01", true);
				sound.CommandPlay("bgm 0");
				frame();
				sound.CommandStop("bgm 0", 0.5f);
				for (int i = 0; i < 15; i++)
				{
					frame();
				}
				Assert.Equal(0.5, Mixer("bgm"), 3);
				Assert.True(sound.CommandIsPlay("bgm 0"));

				for (int i = 0; i < 16; i++)
				{
					frame();
				}
				Assert.False(sound.CommandIsPlay("bgm 0"));
				Assert.Null(Source("bgm : bgm01"));
			}
			finally
			{
				sound.CommandClearAll();
				Engine.Frames(1);
			}
		}
	}
}

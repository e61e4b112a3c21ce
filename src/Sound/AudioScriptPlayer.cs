/*
 * Runs an AudioScript frame by frame and exposes the result as flags that the caller reads after
 * each Decode: a new file, whether to loop, and a new volume. A script comes from CreateOneshot or
 * LoadScript, and Play arms it. Each Decode first advances a fade, then settles a pending wait or
 * join, then runs statements until one waits. The caller must set IsPlaySound to whether sound is
 * actually playing, because open-ended waits depend on it.
 */
using UnityEngine;
using DalraDor.File;

namespace DalraDor.Sound
{
	class AudioScriptPlayer
	{
		AudioScript audioScript;

		public bool IsPlay { get; private set; }                        // 全体の再生が終了したら失敗
		public bool IsChangeFileName { get; private set; }
		public string SoundLabel { get; set; } = "";
		public bool IsLoop { get; private set; } = false;
		public string FileName { get; private set; } = "";
		public bool IsChangeVolume { get; private set; } = false;
		public float Volume { get; private set; } = 1.0f;

		/// <summary>
		/// JoinCount counts outside Join calls, and waitJoinCount counts join statements reached. A
		/// join statement holds the script until the outside count catches up.
		/// </summary>
		int JoinCount;
		public int SendCount { get; private set; }
		int waitJoinCount;

		//--------------------------------
		// ひとつの音を再生するためのラッパー
		public void CreateOneshot(string filename, bool loop)
		{
			audioScript = new AudioScript();
			audioScript.SetSoundLabel(SoundLabel);
			audioScript.CreateOneshot(filename, loop);

			IsVoice = audioScript.IsVoice();
		}

		//--------------------------------
		public bool LoadScript(string filename)
		{
			// A null result from the file read makes the load fail.
			string script = SingletonClass<FileManager>.Instance.ReadString("SOUNDSCRIPT", filename);
			if (script == null)
			{
				return false;
			}
			// スクリプトのコンパイル
			audioScript = AudioScriptCompiler.Compile(script);
			if (audioScript == null)
			{
				return false;
			}

			audioScript.SetSoundLabel(SoundLabel);
			// A while on the first line loads its repeat count.
			audioScript.ResetCursor();
			// The label is set first because the voice check looks files up under it.
			IsVoice = audioScript.IsVoice();

			return true;
		}

		public bool Play()
		{
			if (audioScript == null)
			{
				return false;
			}
			IsPlay = true;
			SendCount = 0;
			// Play keeps the cursor and JoinCount. It only clears pending waits, so the script
			// resumes where its cursor stands.
			modeWaitJoin = false;
			modeWait = false;
			return true;
		}
		//--------------------------------
		public void Stop()
		{
			if (audioScript != null)
			{
				// Rewinding makes the next Play start from the first statement.
				audioScript.ResetCursor();
			}

			modeWait = false;
			waitTime = 0;
			waitRemain = 0;
			modeWaitJoin = false;
			fadeExec = false;
			IsPlay = false;
		}

		//--------------------------------
		public void Join()
		{
			JoinCount++;
		}

		//--------------------------------
		// fpsごとに現在の処理を高速で進める
		bool modeWait;              // waitモード（再生待ち）
		float waitTime;
		float waitRemain;
		bool fadeExec = false;      // フェード中かどうか
		float fadeStartVolume;      // フェード開始時の音量
		float fadeEndVolume;        // フェード終了時の音量
		float fadeEndTime;          // フェードにかかる時間
		float fadeTime;             // フェード中の現在の経過時間
		bool fadeStop;              // フェード終了後に再生終了させるかどうか
		bool modeWaitJoin;          // 他の処理同期用フラグ
		public bool IsPlaySound { get; set; }

		//--------------------------------
		public bool IsVoice { get; private set; }
		public void Decode(float deltaTime)
		{
			// The change flags last for one Decode only, so the caller sees each change once.
			IsChangeFileName = false;
			IsChangeVolume = false;
			if (IsPlay == false)
			{
				return;
			}

			// フェードを最初に解釈してしまう
			if (fadeExec)
			{
				fadeTime += deltaTime;
				// Progress runs from 0 to 1 over fadeEndTime seconds, and Lerp clamps it. For
				// example, fading from 1.0 to 0.2 over 2 s gives 0.8 after 0.5 s.
				float ft = fadeTime / fadeEndTime;
				Volume = Mathf.Lerp(fadeStartVolume, fadeEndVolume, ft);
				IsChangeVolume = true;

				// フェードが終わったら
				if (ft >= 1.0f)
				{
					fadeExec = false;
					// A stop-fade ends by clearing IsPlaySound, which AudioPlayer reads as the
					// signal to stop the sound.
					if (fadeStop)
					{
						// 再生終了
						IsPlaySound = false;
					}
				}
			}

			if (modeWait)
			{
				// A waitTime of -1 means waiting for the sound to end rather than for a timer.
				if (waitTime > 0)
				{
					// 時間指定があるとき
					waitRemain -= deltaTime;
					if (waitRemain <= 0)
					{
						modeWait = false;
					}
				}
				else
				{
					// 再生が終わるまで待つモードで再生音がなくなったとき
					if (IsPlaySound == false)
					{
						modeWait = false;
					}
				}
				// 待機中は戻る
				if (modeWait)
				{
					return;
				}

				// 次に進む
				audioScript.MoveNext();
			}

			if (modeWaitJoin)
			{
				// 他の処理待ち
				if (waitJoinCount > JoinCount)
				{
					return;
				}
				modeWaitJoin = false;
				audioScript.MoveNext();
			}

			// 一行ずつ高速で解釈する
			bool loopOut = false;
			// Statements that do not wait all run in the same frame. Only wait and join break out,
			// leaving the cursor on them until they are settled.
			while (loopOut == false)
			{
				AudioScript.Statement st = audioScript.GetStatement();
				if (st == null)
				{
					// Running out of statements ends the script's playback.
					IsPlay = false;
					return;
				}

				switch (st.command)
				{
					case AudioScript.Command.Play:
						FileName = st.filename;
						IsChangeFileName = true;
						Volume = ToVolume(st.prm1);
						IsChangeVolume = true;
						IsLoop = false;
						break;
					case AudioScript.Command.Loop:
						FileName = st.filename;
						IsChangeFileName = true;
						Volume = ToVolume(st.prm1);
						IsChangeVolume = true;
						IsLoop = true;
						break;
					case AudioScript.Command.Volume:
						Volume = ToVolume(st.prm1);
						IsChangeVolume = true;
						break;
					case AudioScript.Command.Fade:
						fadeStartVolume = Volume;
						fadeEndVolume = ToVolume(st.prm2);
						// Script times are hundredths of a second, so 150 becomes 1.5 s.
						fadeEndTime = (float)st.prm1 / 100;
						fadeTime = 0;
						fadeStop = false;
						fadeExec = true;
						break;
					case AudioScript.Command.Wait:
						modeWait = true;
						// A zero or missing time waits for the sound to end.
						if (st.prm1 <= 0)
						{
							waitTime = -1;
						}
						else
						{
							waitTime = (float)st.prm1 / 100;
						}
						waitRemain = waitTime;
						loopOut = true;
						break;
					case AudioScript.Command.Stop:
						fadeStartVolume = Volume;
						fadeEndVolume = 0;
						fadeEndTime = (float)st.prm1 / 100;
						fadeTime = 0;
						fadeStop = true;
						fadeExec = true;
						break;
					case AudioScript.Command.Send:
						SendCount++;
						break;
					case AudioScript.Command.Join:
						waitJoinCount++;
						modeWaitJoin = true;
						loopOut = true;
						break;
				}
				if (loopOut == false)
				{
					audioScript.MoveNext();
				}
			}
		}

		//--------------------------------
		float ToVolume(int v)
		{
			// Script volumes are percentages, so 100 becomes 1.0.
			return (float)v / 100;
		}
	}
}

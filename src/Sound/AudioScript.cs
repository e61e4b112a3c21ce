using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraDor.Sound
{
#region SoundScript
	// サウンドの制御記述モジュール
	// 再生処理を一時間で行わない場合（ボイス群など）に使用する
	public class AudioScript
	{
		/// <summary>
		/// Command words are listed in AudioScriptCompiler. Times are kept in hundredths of a
		/// second and volumes in percent.
		/// </summary>
		internal enum Command
		{
			Unknown = 0,
			Play,       // 指定ファイルを再生
			Loop,       //指定ファイルをループ再生
			While,      // while (n) { ... } 処理を繰り返す
			End,        // while の終わりを表す
			Volume,     // 音量設定 0 - 1
			Fade,       // フェード設定 時間 音量
			Wait,       // 引数の時間の間待つ（0は無限に待つ） （再生終了を待つ）
			Stop,       // 再生終了させる フェード時間
			Send,       // send()が実行されたことを知らせる
			Join,       // すべてのsendがそろうまで残りの処理を待つ（複数ボイス群の一致）
		}

		// スクリプト内の文の表現
		internal class Statement
		{
			internal Command command;
			internal int prm1;
			internal int prm2;
			internal string filename;
			internal AudioScript script;
		}

		// スクリプトを構成する
		List<Statement> statementList = new List<Statement>();
		internal void ApendStatement(Statement statement)
		{
			statementList.Add(statement);
		}


		int cursor;
		/// <summary>
		/// Repeats left for the while statement under the cursor, not counting the pass already
		/// running.
		/// </summary>
		int loopCount;

		// 関連属性
		string soundLabel;

		// スクリプトを最初から実行できるようにする
		internal void ResetCursor()
		{
			cursor = 0;
			BeginWhile();
		}

		// A while statement under the cursor loads its repeat count and starts its body again.
		void BeginWhile()
		{
			if (IsEnd() || statementList[cursor].command != Command.While)
			{
				return;
			}
			loopCount = statementList[cursor].prm1 - 1;
			statementList[cursor].script?.ResetCursor();
		}

		// スクリプトの解釈が終わったかどうか
		internal bool IsEnd()
		{
			if (cursor < 0 || cursor >= statementList.Count)
			{
				return true;
			}
			return false;
		}

		// 1ファイル再生用の解釈を生成する
		internal void CreateOneshot(string filename, bool loop)
		{
			// Builds "play or loop the file at 100, then wait 0". Wait 0 lasts until the sound
			// stops.
			statementList.Clear();

			Statement state = new Statement();
			// 再生
			if (!loop)
			{
				state.command = Command.Play;
			}
			else
			{
				state.command = Command.Loop;
			}
			state.filename = filename;
			state.prm1 = 100;
			ApendStatement(state);

			// 待つ
			state = new Statement();
			state.command = Command.Wait;
			state.filename = null;
			state.prm1 = 0;
			ApendStatement(state);
		}

		// 現在のカーソル位置の文を取得（while文にはファイルがない）
		internal Statement GetStatement()
		{
			if (IsEnd())
			{
				return null;
			}
			Statement ret = statementList[cursor];
			if (ret == null)
			{
				return null;
			}
			// A while statement yields the statement under its body's cursor. When the body ends,
			// it runs again while loopCount is above 0, then moves past the while. A while with no
			// body returns null, which ends the script.
			if (ret.command == Command.While)
			{
				if (ret.script != null)
				{
					// ループ中なら戻り値を取得
					if (ret.script.IsEnd() == false)
					{
						return ret.script.GetStatement();
					}
					if (loopCount > 0)
					{
						loopCount--;
						ret.script.ResetCursor();
						return GetStatement();
					}
					cursor++;
					BeginWhile();
					return GetStatement();
				}
				return null;
			}
			return ret;
		}

		// 現在のカーソルを次へ進める
		internal void MoveNext()
		{
			if (IsEnd())
			{
				return;
			}
			Statement st = statementList[cursor];
			// Inside a while, advancing moves the body's cursor, not this one.
			if (st.script != null)
			{
				st.script.MoveNext();
				return;
			}
			cursor++;
			if (IsEnd())
			{
				return;
			}
			st = statementList[cursor];
			if (st.command == Command.While)
			{
				// prm1 is the total number of runs and one pass has begun, so "while 3" leaves 2
				// repeats. A missing count (-1) or 0 runs the body once.
				loopCount = st.prm1 - 1;
				if (st.script != null)
				{
					st.script.ResetCursor();
				}
				return;
			}
		}

		//--------------------------------
		// サウンドラベルをセットする
		internal void SetSoundLabel(string label)
		{
			soundLabel = label;
		}

		//--------------------------------
		// ボイスかどうか
		internal bool IsVoice()
		{
			// The script counts as voice if any file it names, in a while body too, is a voice for
			// this label in the config.
			var config = SingletonClass<Config.ConfigData>.Instance.Sound;
			foreach (Statement data in statementList)
			{
				if (data.filename != null)
				{
					if (config.IsVoice(soundLabel, data.filename))
					{
						return true;
					}
				}
				if (data.script != null)
				{
					data.script.SetSoundLabel(soundLabel);
					if (data.script.IsVoice())
					{
						return true;
					}
				}
			}
			return false;
		}
	}
#endregion SoundScript
}

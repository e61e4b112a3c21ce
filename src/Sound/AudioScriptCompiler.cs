/*
 * Turns sound-script text into an AudioScript tree. Compile splits the text into lines, strips
 * everything after // and turns tabs into spaces. It then reads one statement per line, chosen by
 * the first word. A while statement compiles the following lines recursively into its own
 * AudioScript up to an end, and the shared index moves past that body. Volumes become percentages
 * clamped to 0 to 100, and times become hundredths of a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DalraDor.File;

namespace DalraDor.Sound
{
	class AudioScriptCompiler
	{
		//----------------------------------------	
		// 謎のコンパイラ

		// コメントを削って、改行ごとにスクリプトを取得
		public static AudioScript Compile(string source)
		{
			string[] lines = GetLines(source);
			DeleteComment(lines);

			if (lines.Length == 0)
			{
				return null;
			}
			int index = 0;
			return Compile(lines, ref index);
		}

		static AudioScript Compile(string[] lines, ref int index)
		{
			if (lines.Length <= index)
			{
				return null;
			}
			AudioScript script = new AudioScript();
			// An end line closes the body being compiled and is consumed. At the top level it
			// stops compilation, and later lines are not read.
			while (index < lines.Length)
			{
				AudioScript.Statement statement = GetStatement(lines, ref index);
				if (statement != null)
				{
					if (statement.command == AudioScript.Command.End)
					{
						break;
					}
					script.ApendStatement(statement);
				}
			}

			return script;
		}

		//------------------------------------
		static string[] GetLines(string source)
		{
			// CRLF is folded first so a Windows line break does not leave an empty extra line; a
			// lone CR still splits.
			return source.Replace("\r\n", "\n").Split(new char[] { '\n', '\r' });
		}

		//------------------------------------
		static void DeleteComment(string[] lines)
		{
			for (int i = 0; i < lines.Length; ++i)
			{
				// A comment runs from // to the end of the line, wherever it appears.
				int comIndex = lines[i].IndexOf("//");
				if (comIndex != -1)
				{
					lines[i] = lines[i].Remove(comIndex);
				}
				lines[i] = lines[i].Replace("\t", " ");
			}
		}

		//------------------------------------
		static AudioScript.Statement GetStatement(string[] lines, ref int index)
		{
			// Reading always advances the index, so blank or unknown lines are skipped by
			// returning null.
			string lineData = lines[index++];

			string[] datalist = lineData.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (datalist.Length == 0)
			{
				return null;
			}
			// Command words are case-sensitive; only the lowercase forms in comMap are recognised.
			if (comMap.ContainsKey(datalist[0]) == false)
			{
				return null;
			}

			AudioScript.Statement ret = new AudioScript.Statement();
			ret.command = comMap[datalist[0]];
			switch (ret.command)
			{
				case AudioScript.Command.Play:
				case AudioScript.Command.Loop:
					if (datalist.Length >= 2)
					{
						ret.filename = datalist[1];
					}
					if (datalist.Length >= 3)
					{
						// The volume defaults to 100 (full) when omitted.
						ret.prm1 = GetParamVolume(datalist[2], 100);
					}
					else
					{
						ret.prm1 = 100;
					}
					break;
				case AudioScript.Command.While:
					if (datalist.Length >= 2)
					{
						ret.prm1 = GetParamInt(datalist[1], -1);
					}
					// The body is compiled from the next line on, and index comes back past its
					// end.
					ret.script = Compile(lines, ref index);
					break;
				case AudioScript.Command.Volume:
					if (datalist.Length >= 2)
					{
						ret.prm1 = GetParamVolume(datalist[1], 100);
					}
					break;
				case AudioScript.Command.Fade:
					if (datalist.Length >= 2)
					{
						ret.prm1 = GetParamTime(datalist[1]);
					}
					if (datalist.Length >= 3)
					{
						// Without a target volume, prm2 stays 0, so the fade goes to silence.
						ret.prm2 = GetParamVolume(datalist[2], 0);
					}
					break;
				case AudioScript.Command.Wait:
					if (datalist.Length >= 2)
					{
						ret.prm1 = GetParamTime(datalist[1]);
					}
					break;
				case AudioScript.Command.Stop:
					if (datalist.Length >= 2)
					{
						ret.prm1 = GetParamTime(datalist[1]);
					}
					break;
				case AudioScript.Command.Join:
					if (datalist.Length >= 2)
					{
						ret.prm1 = GetParamTime(datalist[1]);
					}
					break;
			}

			return ret;
		}

		//------------------------------------
		// 命令文を変換
		static int GetParamTime( string prm)
		{
			if (string.IsNullOrEmpty(prm))
			{
				return 0;
			}
			int ret = 0;
			// A leading f gives frames at 60 per second, rounded down. f90 becomes 90 * 100 / 60 =
			// 150, that is 1.5 s. A plain value such as 0.5 becomes 50.
			if (prm[0] == 'f' || prm[0] == 'F')
			{
				// フレーム指定の場合は60FPSとして切り捨て
				ret = int.Parse(prm.Substring(1)) * 100 / 60;
			}
			else
			{
				// The invariant culture makes a dot the decimal separator whatever the system
				// locale.
				ret = (int)(float.Parse(prm, System.Globalization.CultureInfo.InvariantCulture) * 100);
			}

			return ret;
		}

		//------------------------------------
		static int GetParamVolume(string prm, int def)
		{
			if (string.IsNullOrEmpty(prm))
			{
				return def;
			}
			// int.Parse throws on text that is not an integer. The result is clamped, so 150
			// becomes 100 and -5 becomes 0.
			int ret = int.Parse(prm);
			if (ret < 0)
			{
				ret = 0;
			}
			if (ret > 100)
			{
				ret = 100;
			}

			return ret;
		}

		//------------------------------------
		static int GetParamInt(string prm, int def)
		{
			if (string.IsNullOrEmpty(prm))
			{
				return def;
			}
			return int.Parse(prm);
		}

		static Dictionary<string, AudioScript.Command> comMap;
		/// <summary>
		/// The static constructor fills the keyword map before the first Compile.
		/// </summary>
		static AudioScriptCompiler()
		{
			Dictionary<string, AudioScript.Command> dic = new Dictionary<string, AudioScript.Command>();
			dic.Add("play", AudioScript.Command.Play);
			dic.Add("loop", AudioScript.Command.Loop);
			dic.Add("while", AudioScript.Command.While);
			dic.Add("end", AudioScript.Command.End);
			dic.Add("volume", AudioScript.Command.Volume);
			dic.Add("fade", AudioScript.Command.Fade);
			dic.Add("wait", AudioScript.Command.Wait);
			dic.Add("stop", AudioScript.Command.Stop);
			dic.Add("send", AudioScript.Command.Send);
			dic.Add("join", AudioScript.Command.Join);
			comMap = dic;
		}
	}
}

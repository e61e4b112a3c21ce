/*
 * Holds a singleton table of numbered strings and expands "$str" followed by digits in text to the
 * stored string. A missing number yields an empty string, and setting null deletes an entry.
 * Export and Import copy the table for saving and loading.
 */
using System.Collections.Generic;

namespace DalraDor
{
	/// <summary>
	/// 必要かどうか不明な文字列変数
	/// </summary>
	public class StringVariable : SingletonClass<StringVariable>
	{
		private Dictionary<int, string> variableTable = new Dictionary<int, string>();

		public void SetVariable(int no, string str)
		{
			// Null acts as a delete, so GetVariable returns an empty string for that number
			// afterwards.
			if (str == null)
			{
				if (variableTable.ContainsKey(no))
				{
					variableTable.Remove(no);
				}
			}
			else
			{
				if (variableTable.ContainsKey(no))
				{
					variableTable[no] = str;
				}
				else
				{
					variableTable.Add(no, str);
				}
			}
		}

		public string GetVariable(int no)
		{
			if (variableTable.ContainsKey(no))
			{
				return variableTable[no];
			}
			else
			{
				return "";
			}
		}

		public string Convert(string src)
		{
			int pos = 0;
			if (!src.Contains("$str"))
			{
				return src;
			}

			int sz;
			string dst = "";
			// pos marks the end of the text already copied; each pass copies the literal part and
			// then the expansion.
			while ((sz = src.IndexOf("$str", pos)) != -1)
			{
				if (pos < sz)
				{
					dst += src.Substring(pos, sz - pos);
				}

				// 変数番号を取得する.
				string stfNo = "";
				int count;
				// Reads the digits right after "$str": in "a$str12b" with 12 holding "x", the
				// digits "12" are read and the result is "axb".
				for (count = 0; src.Length > sz + 4 + count; ++count)
				{
					var index = sz + 4 + count;
					if (src[index] < '0' || src[index] > '9')
					{
						break;
					}
					stfNo += src[index].ToString();
				}
				// When "$str" has no digits after it or the number overflows, the text is kept as is.
				int nNo;
				if (!int.TryParse(stfNo, out nNo))
				{
					dst += src.Substring(sz, 4 + count);
					pos = sz + 4 + count;
					continue;
				}
				var varStr = GetVariable(nNo);
				dst += varStr;

				pos = sz + 4 + count;
			}

			// Copies whatever text follows the last marker.
			if (pos < src.Length)
			{
				dst += src.Substring(pos);
			}

			return dst;
		}

		public Dictionary<int, string> Export()
		{
			var dict = new Dictionary<int, string>(variableTable);
			return dict;
		}

		public void Import(Dictionary<int, string> data)
		{
			variableTable.Clear();
			// The table is replaced by a copy, so later changes to data do not affect it.
			variableTable = new Dictionary<int,string>(data);
		}
	}
}

/*
 * Loads a comma-separated table of background file names from the TABLE file area into rows, and
 * returns single cells by row and column, with null for anything past the loaded data.
 */
using DalraDor.File;
using System;
using System.IO;
using System.Collections.Generic;

namespace DalraDor
{
    /// <summary>
    /// BG画像ファイル名のテーブルデータクラス
    /// </summary>
    public class BGListTable
    {
        private List<List<String>> bgTable = new List<List<string>>();

        /// <summary>
        /// テーブルの読み込み
        /// </summary>
        public void LoadTable(String tableFile)
        {
            String loadText = SingletonClass<FileManager>.Instance.ReadString("TABLE", tableFile);
            // A missing file leaves the table unchanged; repeated loads append rows rather than
            // replacing them.
            if (loadText == null)
            {
                return;
            }
            StringReader reader = new StringReader(loadText);
            String line;
            while ((line = reader.ReadLine()) != null)
            {
                String[] param = line.Split(',');
                // Only lines whose first field is "○" become rows, and the marker itself is
                // dropped, so "○,bg01,bg01_n" yields the row ["bg01", "bg01_n"].
                if (param.Length >= 2)
                {
                    if (param[0] == "○")
                    {
                        List<String> list = new List<string>();
                        for (int i=1; i<param.Length; i++)
                        {
                            list.Add(param[i]);
                        }
                        bgTable.Add(list);
                    }
                }
            }
        }

        public int GetMax()
        {
            return bgTable.Count;
        }

        public String GetFile(int raw, int col)
        {
            // Only the upper bound is checked; a negative index reaches the List indexer, which
            // throws ArgumentOutOfRangeException.
            if(bgTable.Count <= raw)
            {
                return null;
            }
            if(bgTable[raw].Count <= col)
            {
                return null;
            }
            return bgTable[raw][col];
        }
    }
}

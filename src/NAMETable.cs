/*
 * Loads a tab-separated name table whose rows hold a numeric id, a name and, optionally, a file
 * prefix and a face pattern, and answers lookups by row index. GetTableNo finds the row for a name
 * or an id, the getters read a row by that index, and ConvertToFace builds a face image file name
 * from a sprite file name using the row's prefix and face pattern.
 */
using DalraDor.File;
using System;
using System.IO;
using System.Collections.Generic;

namespace DalraDor
{
    /// <summary>
    /// NAMEテーブルのデータを処理するクラス
    /// </summary>
    public class NameTable
    {
        /// <summary>
        /// 内部クラス
        /// </summary>
        private class Node
        {
            public int id;
            public string name;
            public string prefix;
            public string face;
        }

        // テーブルデータ
        private List<Node> nameTable = new List<Node>();

        // 名前テーブルファイルの読み込み
        public void LoadTable(string tableFile)
        {
            String loadText = SingletonClass<FileManager>.Instance.ReadString("TABLE", tableFile);
            if (loadText == null)
            {
                return;
            }
            StringReader reader = new StringReader(loadText);
            String line;
            while ((line = reader.ReadLine()) != null)
            {
                String[] param = line.Split('\t');
                if (param.Length >= 2)
                {
                    Node node = new Node();
                    // int.Parse throws FormatException when the first field is not an integer,
                    // which ends the load; lines with fewer than two fields are skipped before
                    // this point.
                    node.id = int.Parse(param[0]);
                    node.name = param[1];
                    if (param.Length >= 3)
                    {
                        node.prefix = param[2];
                    }
                    if (param.Length >= 4)
                    {
                        node.face = param[3];
                    }
                    nameTable.Add(node);
                }
            }
        }

        // 名前からテーブルNoを取得
        public int GetTableNo(string name)
        {
            // Returns the index of the first row whose name is equal (case-sensitive), or -1.
            int count = 0;
            foreach (Node node in nameTable)
            {
                if (node.name == name)
                {
                    return count;
                }
                count++;
            }
            return -1;
        }

        // IDからテーブルNoを取得
        public int GetTableNo(int id)
        {
            int count = 0;
            foreach (Node node in nameTable)
            {
                if (node.id == id)
                {
                    return count;
                }
                count++;
            }
            return -1;
        }

        // Noから対応するIDを取得
        public int GetID(int tbl)
        {
            if (tbl < 0 || tbl >= nameTable.Count)
            {
                return -1;
            }
            return nameTable[tbl].id;
        }

        // Noから対応する名前を取得
        public string GetName(int tbl)
        {
            if (tbl < 0 || tbl >= nameTable.Count)
            {
                return null;
            }
            return nameTable[tbl].name;
        }

        // Noから対応する拡張項目を取得
        public string GetEx(int tbl, int no)
        {
            if (tbl < 0 || tbl >= nameTable.Count)
            {
                return null;
            }
            String ret = null;
            // 0 selects the prefix column and 1 the face column; any other value, or a column the
            // row lacks, yields null.
            switch (no)
            {
                case 0:
                    ret = nameTable[tbl].prefix;
                    break;
                case 1:
                    ret = nameTable[tbl].face;
                    break;
                default:
                    break;
            }
            return ret;
        }

        // ファイル名の先頭が文字列に等しいか
        public bool ComparePrefix(int tbl, string filename)
        {
            if (tbl < 0 || tbl >= nameTable.Count)
            {
                return false;
            }
            String prefix = GetEx(tbl, 0);
            if (prefix == null)
            {
                return false;
            }
            // Case-insensitive: prefix "ali" matches "ALI03,1"; a row without a prefix never
            // matches.
            return filename.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        // ファイル名から表情ファイル名への変換
        public string ConvertToFace(int tbl, string filename)
        {
            // The row must have a face column, because GetEx returns null for a missing one.
            String prefix = GetEx(tbl, 0);
            String face = GetEx(tbl, 1);
            return _ConvertToFace(filename, prefix, face);
        }

        private string _ConvertToFace(string filename, string prefix, string face)
        {
            int i;
            String resultFilename = "";
            // ファイル名のカンマ以降の位置
            int comma = filename.IndexOf(',');
            // Example: prefix "ali", face "%f_face%n" and file "ali03,2,1": %f writes "ali",
            // "_face" is copied, %n writes the digits "03", and the part from the comma is
            // appended, giving "ali_face03,2,1".
            for (i = 0; i < face.Length; i++)
            {
                if (face[i] == '%')
                {
                    char op = face[i + 1];
                    switch (op)
                    {
                        case 'f':
                            resultFilename += prefix;
                            i++;
                            break;
                        case 'n':
                            int j;
                            // Skips to the first digit or comma, then copies the run of digits
                            // that follows; stopping at a comma copies nothing.
                            for (j = 0; j < filename.Length; j++)
                            {
                                if ((filename[j] >= '0' && filename[j] <= '9') || filename[j] == ',')
                                {
                                    break;
                                }
                            }
                            for (; j < filename.Length; j++)
                            {
                                if (filename[j] >= '0' && filename[j] <= '9')
                                {
                                    resultFilename += filename[j].ToString();
                                }
                                else
                                {
                                    break;
                                }
                            }
                            i++;
                            break;
                        default:
                            // An unknown code copies the '%', and the next character is handled on
                            // the following pass, so "%x" stays "%x".
                            resultFilename += face[i].ToString();
                            break;
                    }
                }
                else
                {
                    resultFilename += face[i].ToString();
                }
            }
            // Everything from the first comma of the source file name is carried over unchanged.
            if (comma >= 0)
            {
                resultFilename += filename.Substring(comma);
            }
            return resultFilename;
        }
    }
}

/*
 * Loads a sectioned table that describes character sprite file names, and builds one file name by
 * walking the table with a list of indices. Each section is a list of nodes holding a
 * comma-separated field string and an optional key of the next section. Get starts at the _TOP_
 * section, takes the node at each index, merges its fields over those gathered so far and follows
 * the node's next key. The option set by SetBaseOpt is inserted before the first comma of the
 * result, and GetCount reports how many choices the section reached by an index path offers.
 */
using DalraDor.File;
using System;
using System.IO;
using System.Collections.Generic;

namespace DalraDor
{
    /// <summary>
    /// キャラクタ立ち絵のファイル名リスト用テーブルデータを処理するクラス
    /// </summary>
    class ChListTable
    {
        /// <summary>
        /// 内部クラス
        /// </summary>
        private class Node
        {
            /// <summary>
            /// Comma-separated fields; an "@" field keeps the value merged from earlier nodes.
            /// </summary>
            public string dif;
            /// <summary>
            /// Key of the section to move to after this node; null ends the walk.
            /// </summary>
            public string next;
        }

        /// <summary>
        /// キャラ属性値のベース
        /// 繋ぐ最初のファイルのオプションに
        /// この文字列を使って合成するー
        /// </summary>
        private string baseOpt = "";

        /// <summary>
        /// 読み出したテーブルを保管する為のマップ
        /// </summary>
        private Dictionary<string, List<Node>> Map = new Dictionary<string, List<Node>>();

        /// <summary>
        ///  テーブルファイルの読み込み
        /// </summary>
        public bool LoadTable(string tableFile)
        {
            String loadText = SingletonClass<FileManager>.Instance.ReadString("TABLE", tableFile);
            if (loadText == null)
            {
                return false;
            }
            StringReader reader = new StringReader(loadText);
            // Lines before the first header collect under the empty section name.
            string section = "";
            List<String> dif;
            List<Node> nodes = new List<Node>();
            String line;
            while ((line = reader.ReadLine()) != null)
            {
                //if file head(start with '#')
                if (line.Length <= 0)
                {
                    continue;
                }
                if (line[0] == '#')
                {
                    // A header closes the previous section. A section with no node lines is never
                    // stored, and a section name used twice makes Dictionary.Add throw
                    // ArgumentException.
                    if (nodes.Count > 0)
                    {
                        Map.Add(section, nodes);
                        nodes = new List<Node>();
                    }
                    section = line.Substring(1);
                    continue;
                }
                // A line "ch01,1,@ body" gives dif "ch01,1,@" and next "body"; tokens after the
                // second are ignored, and lines of only spaces add nothing.
                dif = GetStringArr(line);
                if (dif.Count > 0)
                {
                    Node node = new Node();
                    node.dif = dif[0];

                    if (dif.Count > 1)
                    {
                        node.next = dif[1];
                    }
                    nodes.Add(node);
                }
            }
            // Stores the last section, since no following header closes it.
            if (nodes != null && nodes.Count > 0)
            {
                Map.Add(section, nodes);
            }
            return true;
        }

        /// <summary>
        /// 条件に合致するキャラ立絵のファイルリストを取得
        /// </summary>
        public bool Get(out string final, int[] id)
        {
            final = "";

            //開始ノード(最上階層)の取得
            if (Map.ContainsKey("_TOP_") == false)
            {
                return false;
            }
            List<Node> curNodes = Map["_TOP_"];
            String final2 = "";
            for (int i = 0; i < id.Length; i++)
            {
                if (curNodes == null)
                {
                    break;
                }
                // An index past the end of the section ends the walk early, but the call still
                // returns true with what was merged so far.
                if (curNodes.Count <= id[i])
                {
                    break;
                }
                final2 = MargeDif(final2, curNodes[id[i]].dif);
                String nextKey = curNodes[id[i]].next;
                if (nextKey == null)
                {
                    break;
                }
                // Only a next key that names no stored section makes the whole call fail.
                if (Map.ContainsKey(nextKey) == false)
                {
                    return false;
                }
                curNodes = Map[nextKey];
            }
            // Worked example: _TOP_ node 0 is "ch01,1,@" with next "body", and body node 0 is
            // "@,@,3"; id {0,0} merges to "ch01,1,3", and with base option "a" the result is
            // "ch01a,1,3". The insert needs a comma after the first character, and any "@" still
            // left becomes "0".
            int comma = final2.IndexOf(',');
            if (comma > 0)
            {
                final2 = final2.Insert(comma, baseOpt);
            }
            final = final2.Replace('@', '0');
            return true;
        }

        public int GetCount(int[] id)
        {
            //開始ノード(最上階層)の取得
            if (Map.ContainsKey("_TOP_") == false)
            {
                return 0;
            }
            List<Node> curNodes = Map["_TOP_"];
            // Unlike Get, every node on the path must have a next key naming a stored section,
            // otherwise the count is 0; an empty id returns the size of _TOP_.
            for (int i = 0; i < id.Length; i++)
            {
                if (curNodes == null)
                {
                    return 0;
                }
                if (curNodes.Count <= id[i])
                {
                    return 0;
                }
                String nextKey = curNodes[id[i]].next;
                if (nextKey == null || Map.ContainsKey(nextKey) == false)
                {
                    return 0;
                }
                curNodes = Map[nextKey];
            }
            if (curNodes == null)
            {
                return 0;
            }
            return curNodes.Count;
        }

        public void SetBaseOpt(String opt)
        {
            if (opt == null)
            {
                baseOpt = "";
                return;
            }
            baseOpt = opt;
        }

        /// <summary>
        /// スペース区切りの文字列Array
        /// </summary>
        private List<string> GetStringArr(string str)
        {
            List<string> list = new List<string>();
            char[] delimiter = {' '};
            // Only spaces separate tokens; tabs stay inside them.
            string[] strArr = str.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
            list.InsertRange(0, strArr);
            return list;
        }

        /// <summary>
        /// ノードのファイル情報を合成するー
        /// </summary>
        private string MargeDif(string dif1, string dif2)
        {
            // Splits both strings on commas and joins the merged fields. An empty first string
            // splits into one empty field, so an "@" in the first position of the first node
            // yields an empty field.
            string ret = "";
            string[] sp1 = dif1.Split(',');
            string[] sp2 = dif2.Split(',');
            List<String> lsp1 = new List<String>();
            List<String> lsp2 = new List<String>();
            if (sp1.Length > 0)
            {
                lsp1.InsertRange(0, sp1);
            }
            if (sp2.Length > 0)
            {
                lsp2.InsertRange(0, sp2);
            }
            List<String> lret = _MargeDif(lsp1, lsp2);
            for (int i = 0; i < lret.Count; i++)
            {
                if (i > 0)
                {
                    ret += ",";
                }
                ret += lret[i];
            }
            return ret;
        }

        /// <summary>
        /// ノードのファイル情報を合成するー
        /// </summary>
        private List<string> _MargeDif(List<String> dif1, List<String> dif2)
        {
            List<String> ret = new List<String>();
            // Position-wise merge: "a,b" with "@,c,d" gives "a,c,d", and the longer list supplies
            // its extra fields unchanged.
            int max = Math.Max(dif1.Count, dif2.Count);
            for (int i = 0; i < max; i++)
            {
                if (i < dif1.Count && i < dif2.Count)
                {
                    if (dif2[i] == "@")
                    {
                        ret.Add(dif1[i]);
                    }
                    else
                    {
                        ret.Add(dif2[i]);
                    }
                }
                else if (i < dif1.Count)
                {
                    ret.Add(dif1[i]);
                }
                else
                {
                    ret.Add(dif2[i]);
                }
            }
            return ret;
        }

    }
}

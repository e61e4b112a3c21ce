/*
 * Groups image file names under tags read from a table file, and reports which of a tag's files
 * have been viewed, how many there are, and which file is the n-th viewed one. The viewed state
 * itself is not stored here: every registration and check goes through the AlreadyViewedImageList
 * held by GlobalData, which applies its own normalization and configuration filter.
 */
using DalraDor.File;
using System;
using System.IO;
using System.Collections.Generic;

namespace DalraDor
{
    //画像登録情報テーブルデータ
    public class ImageRegistTable
    {
        // 内部クラス
        private class Node
        {
            /// <summary>
            /// The tag name, lowercased and without the brackets.
            /// </summary>
            public String baseName;
            public List<String> fileList = new List<string>();
        }

        private List<Node> imageTable = new List<Node>();

        // テーブルの読み込み
        public void LoadTable(String tablefile)
        {
            String loadText = SingletonClass<FileManager>.Instance.ReadString("TABLE", tablefile);
            if (loadText == null)
            {
                return;
            }
            StringReader reader = new StringReader(loadText);
            string line;
            // Null until the first [tag] line, so file lines before it are ignored.
            Node curNode = null;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length <= 0)
                {
                    continue;
                }
                // Lines starting with '@' are skipped whole, before comment stripping.
                if (line[0] == '@')
                {
                    continue;
                }
                int comment = line.IndexOf("//");
                if (comment != -1)
                {
                    line = line.Remove(comment);
                }
                line = line.Replace("\t", "");
                line = line.Replace(" ", "");
                if (line.Length <= 0)
                {
                    continue;
                }
                // Example: "[Ev01] // first" becomes the tag "ev01"; a missing ']' keeps the whole
                // rest of the line as the tag.
                if (line[0] == '[') // キー開始
                {
                    // The previous group is stored when the next header opens, even if it has no
                    // files.
                    if (curNode != null)
                    {
                        imageTable.Add(curNode); // 前のやつをいれる
                    }
                    line = line.Remove(0, 1);  // '['を消す
                    curNode = new Node();
                    int keyEnd = line.IndexOf(']');
                    if (keyEnd != -1)
                    { //終端考慮
                        line = line.Remove(keyEnd);
                        curNode.baseName = line.ToLower();
                    }
                    else
                    {
                        curNode.baseName = line.ToLower();
                    }
                    continue;
                }
                if (curNode != null)
                { // 登録
                    curNode.fileList.Add(line.ToLower());
                }
            }
            // The last group is stored only when it has at least one file.
            if (curNode != null && curNode.fileList.Count > 0)
            {
                imageTable.Add(curNode);
            }
        }

        // 新規登録(ファイル)
        public void RegistFile(String filename)
        {
            SingletonClass<GlobalData>.Instance.alreadyViewedImageList.Regist(filename);
        }

        // 新規登録(タグ)
        public void RegistTag(String tagname)
        {
            // Tags may repeat, but SearchNode returns only the first group with that name.
            Node regNode = SearchNode(tagname);
            if (regNode != null)
            {
                foreach (String fn in regNode.fileList)
                {
                    RegistFile(fn);
                }
            }
        }

        // 登録済かどうか
        public bool IsRegist(String filename)
        {
            filename = Normalize(filename);
            return SingletonClass<GlobalData>.Instance.alreadyViewedImageList.IsRegist(filename);
        }

        // 登録済数
        public int GetRegistCount(String tag)
        {
            int count = 0;
            Node regNode = SearchNode(tag);
            if (regNode != null)
            {
                foreach (String fn in regNode.fileList)
                {
                    if (IsRegist(fn))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        // 登録済数
        public int GetRegistCount(int tagno)
        {
            // Only the upper bound is checked; a negative tagno reaches the List indexer, which
            // throws ArgumentOutOfRangeException.
            if (tagno >= imageTable.Count)
            {
                return 0;
            }
            int count = 0;
            Node regNode = imageTable[tagno];
            if (regNode != null)
            {
                foreach (String fn in regNode.fileList)
                {
                    if (IsRegist(fn))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        // 登録済画像のファイル名を取得
        public String GetFile(int tid, int tagno, int id)
        {
            if (tagno >= imageTable.Count)
            {
                return null;
            }
            Node node = imageTable[tagno];
            // id counts only viewed files, so a valid id is always below the list length; larger
            // ones are rejected here before the scan.
            if (id >= node.fileList.Count)
            {
                return null;
            }
            // Example: with files a, b and c where only b and c are viewed, id 0 returns b, id 1
            // returns c and id 2 returns null.
            int count = 0;
            for (int i = 0; i < node.fileList.Count; i++)
            {
                String fn = node.fileList[i];
                if (IsRegist(fn))
                {
                    if (count == id)
                    {
                        return fn;
                    }
                    count++;
                }
            }
            return null;
        }

        private String Normalize(String name)
        {
            name = name.ToLower();
            if (name.IndexOf(',') != -1)
            {
                return name;
            }
            String[] tmp = name.Split(',');
            int count = tmp.Length - 1;
            for(; count >0; count--)
            {
                if(tmp[count] != "0")
                {
                    break;
                }
            }
            String ret = tmp[0];
            for (int i = 1; i <= count; i++)
            {
                ret += ",";
                ret += tmp[i];
            }
            return ret;
        }

        private Node SearchNode(String tag)
        {
            // Matching is exact on the lowercased tag, against names that LoadTable stored in
            // lowercase.
            tag = tag.ToLower();
            foreach (Node node in imageTable)
            {
                if (node.baseName == tag)
                {
                    return node;
                }
            }
            return null;
        }
    }
}

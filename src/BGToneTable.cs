/*
 * Reads a tone table file in which header lines of the form #name(r,g,b) start a group, and every
 * following line names a background file that belongs to that group. Two maps are built, group
 * name to color and file name to group name, both keyed in lowercase. GetFromFile resolves a file
 * through its group to the color, GetFromTable looks up a group directly, and both fall back to
 * the default tone when nothing matches.
 */
using DalraDor.File;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// 指定色の乗算に対するファイルベースのテーブル
    /// </summary>
    public class BGToneTable
    {
        private Dictionary<String, Color32> toneTable = new Dictionary<String, Color32>();
        private Dictionary<String, String> bgMap = new Dictionary<String, String>();

        /// <summary>
        /// Returned for any failed lookup and used for files listed before the first header; its
        /// alpha also carries into every parsed color, since headers set only r, g and b.
        /// </summary>
        private Color32 defaultTone = new Color32(100, 100, 100, 100);

        public bool LoadTable(String tableFile)
        {
            String loadText = SingletonClass<FileManager>.Instance.ReadString("TABLE", tableFile);
            if (loadText == null)
            {
                return false;
            }
            StringReader reader = new StringReader(loadText);
            String line;
            // Files that appear before any header are grouped under this name.
            String nameTmp = "__UNKNOWN__";
            Color32 colorTmp = defaultTone;
            while ((line = reader.ReadLine()) != null)
            {
                // Everything after // is dropped and all tabs and spaces are removed, so "bg01 //
                // note" becomes "bg01".
                int comment = line.IndexOf("//");
                if(comment != -1)
                {
                    line = line.Remove(comment);
                }
                line = line.Replace("\t", "");
                line = line.Replace(" ", "");
                if(line.Length <= 0)
                {
                    continue;
                }
                // A line that does not parse fully as a header is registered as a file name under
                // the current group and color.
                if(GetNameAndColor(line, ref nameTmp, ref colorTmp) != true)
                {
                    this.Apend(nameTmp, colorTmp, line);
                }
            }
            return true;
        }

        public bool GetFromTable(String table, out Color32 tone)
        {
            tone = defaultTone;
            if(toneTable == null)
            {
                return false;
            }
            String key = table.ToLower();
            if(toneTable.ContainsKey(key) == false)
            {
                return false;
            }
            tone = toneTable[key];
            return true;
        }
        public bool GetFromFile(String table, out Color32 tone)
        {
            tone = defaultTone;
            if(this.bgMap == null)
            {
                return false;
            }
            String key = table.ToLower();
            if(this.bgMap.ContainsKey(key) == false)
            {
                return false;
            }
            // Two-step lookup: the lowercased file name gives a group name, and GetFromTable turns
            // that group name into a color.
            return GetFromTable(this.bgMap[key], out tone);
        }

        private bool Apend(String name, Color32 tone, String file)
        {
            if(toneTable == null)
            {
                return false;
            }
            if (bgMap == null)
            {
                return false;
            }
            String nameKey = name.ToLower();
            String fileKey = file.ToLower();
            // The first registration wins: a repeated group name keeps its first color, and a file
            // listed twice keeps its first group.
            if (toneTable.ContainsKey(nameKey) == false)
            {
                toneTable.Add(nameKey, tone);
            }
            if(bgMap.ContainsKey(fileKey) == false)
            {
                bgMap.Add(fileKey, nameKey);
            }
            return true;
        }

        /// <summary>
        /// Example: "#Dusk(200,150,100)" sets name to "#Dusk" and r, g, b to 200, 150, 100; the '#'
        /// stays in the name, so GetFromTable callers must include it. Fields are written as they
        /// are parsed, so a line that stops partway may already have changed name, r or g before
        /// this returns false. byte.Parse throws for text that is not a number from 0 to 255.
        /// </summary>
        private bool GetNameAndColor(String src, ref String name, ref Color32 tone)
        {
            int pt;
            int font;
            String tmp = "";
            for (pt = 0; pt < src.Length; pt++)
            {
                if (src[pt] == '#')
                {
                    break;
                }
            }
            if (src.Length <= pt)
            {
                return false;
            }
            font = 0;
            while (pt < src.Length)
            {
                if (src[pt] == '(')
                {
                    break;
                }
                tmp += src[pt].ToString();
                pt++;
                font++;
            }
            if (src.Length <= pt)
            {
                return false;
            }
            name = tmp;
            tmp = "";
            pt++;
            font = 0;
            while (pt < src.Length)
            {
                if (src[pt] == ',')
                {
                    break;
                }
                tmp += src[pt].ToString();
                pt++;
                font++;
            }
            if (src.Length <= pt)
            {
                return false;
            }
            tone.r = byte.Parse(tmp);
            tmp = "";
            pt++;
            font = 0;
            while (pt < src.Length)
            {
                if (src[pt] == ',')
                {
                    break;
                }
                tmp += src[pt].ToString();
                pt++;
                font++;
            }
            if (src.Length <= pt)
            {
                return false;
            }
            tone.g = byte.Parse(tmp);
            tmp = "";
            pt++;
            font = 0;
            while (pt < src.Length)
            {
                if (src[pt] == ')')
                {
                    break;
                }
                tmp += src[pt].ToString();
                pt++;
                font++;
            }
            if (src.Length <= pt)
            {
                return false;
            }
            tone.b = byte.Parse(tmp);
            return true;
        }
    }
}

/*
 * Reads a CONFIG XML file in which every top-level tag names a message-window set, each holding
 * mes, log and fselect entries with a script name and four image names, and keeps these sets in
 * wndSet by tag name. SetCurrentSetName and GetCurrentSet then select and fetch one set, starting
 * from the name default.
 */
using System.Collections.Generic;
using System.IO;
using DalraDor;
using DalraDor.File;

namespace DalraDor.Module.Setting
{
    /// <summary>
    /// meswnd.xml内容
    /// </summary>
    public class WndInfo
    {
        public class WndSet
        {
            public class Info
            {
                public string script;
                public List<string> img = new List<string>();
            }
            
            public Info Mes;
            public Info Log;
            public Info Fselect;
        }
        
        /// <summary>
        /// メッセージウインドウに関する情報が入っているキー
        /// </summary>
        public Dictionary<string, WndSet> wndSet = new Dictionary<string, WndSet>();


        public string currentSetName { get; private set; } = "default";

        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="configFile">meswnd.xml</param>
        public WndInfo(string configFile = "meswnd.xml")
        {
            string string_data = FileManager.Instance.ReadString("CONFIG", configFile);
            if (string_data != null)
            {
                XmlReader reader = new XmlReader(string_data, "document");
                if (reader != null)
                {
                    // Each name returned here becomes a key of wndSet, and Dictionary.Add throws
                    // on a repeated name.
                    List<string> key = reader.GetChildTag("");
                    foreach (var i in key)
                    {
                        var set = new WndSet();
                        
                        set.Mes = ReadInfo(reader, i, "mes");
                        set.Log = ReadInfo(reader, i, "log");
                        set.Fselect = ReadInfo(reader, i, "fselect");
                        
                        wndSet.Add(i, set);
                    }
                }
            }                

        }

        private WndSet.Info ReadInfo(XmlReader reader, string rootname, string infoname)
        {
            var info = new WndSet.Info();
            
            string[] path = new string[3];
            path[0] = rootname;
            path[1] = infoname;
            path[2] = "script";

            info.script = reader.GetString(path, "");
            // Only the bare file name is kept, so a value of "wnd/mes_win.txt" becomes "mes_win";
            // a missing tag reads as the empty default and stays empty.
            info.script = System.IO.Path.GetFileNameWithoutExtension(info.script);
            for(int i = 0; i < 4; i++)
            {
                // Tags img00 to img03 are read, so img always holds four entries in that order
                // even when some are empty.
                path[2] = $"img0{i}";
                string imgstr = reader.GetString(path, "");
                if (imgstr != null)
                {
                    imgstr = Path.GetFileNameWithoutExtension(imgstr);
                }
            
                info.img.Add(imgstr);
            }
            return info;
        }

        public void SetCurrentSetName(string set)
        {
            // Unknown names are ignored and the previous selection is kept.
            if (wndSet.ContainsKey(set))
            {
                currentSetName = set;
            }
        }
        
        public WndSet GetCurrentSet()
        {
            // Returns null when the current name, which starts as default, has no set, for example
            // when the file has no default tag and no valid SetCurrentSetName call has been made
            // yet.
            if (!wndSet.ContainsKey(currentSetName))
            {
                return null;
            }

            return wndSet[currentSetName];
        }
        
    }
}

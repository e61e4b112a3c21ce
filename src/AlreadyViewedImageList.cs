/*
 * Keeps the set of viewed image names, each reduced to a canonical lowercase form before it is
 * stored or looked up. A name is stored only when the system setting in ConfigData accepts that
 * form. Import rebuilds the set by passing each saved name through the same registration path, and
 * Export copies the set back into a list.
 */
using DalraDor.Config;
using System;
using System.Collections.Generic;

namespace DalraDor
{
    public class AlreadyViewedImageList : SingletonClass<AlreadyViewedImageList>
    {
        // 見たスチルリスト
        private HashSet<String> listViewed = new HashSet<string>();

        // 見たスチルの登録
        public void Regist(string imagename)
        {
            String key = Normalize(imagename);

            // Names the configuration does not accept are ignored, so IsRegist stays false for
            // them.
            if (!SingletonClass<ConfigData>.Instance.systemSetting.IsRegistrationImage(key))
            {
                return;
            }
            if (listViewed.Contains(key))
            {
                return;
            }
            listViewed.Add(key);
        }

        // 見たスチルかどうか
        public bool IsRegist(string imagename)
        {
            String key = Normalize(imagename);

            return listViewed.Contains(key);
        }

        // 見たスチルリストのデータを取り込む
        public void Import(List<String> importdata)
        {
            // Because each entry goes through Regist, imported names are normalized again and any
            // that the current configuration rejects are dropped.
            listViewed.Clear();
            foreach (String fn in importdata)
            {
                Regist(fn);
            }
        }

        // 見たスチルリストのデータを取り出す
        public List<String> Export()
        {
            List<String> exportdata = new List<string>();
            // HashSet enumeration order is unspecified, so the exported list has no fixed order.
            foreach (String fn in listViewed)
            {
                exportdata.Add(fn);
            }
            return exportdata;
        }

        /// <summary>
        /// Worked example: "EV01L2,0,3,0" lowers to "ev01l2,0,3,0"; in the first field an 'l' right
        /// after a digit cuts it to "ev01", then trailing "0" fields are trimmed, giving
        /// "ev01,0,3"; "bg,0,0" becomes "bg".
        /// </summary>
        private String Normalize(String name)
        {
            name = name.ToLower();
            if (name.IndexOf(',') == -1)
            {
                return name;
            }
            String[] tmp = name.Split(',');
            if(tmp.Length > 1)
            {
                String sub = tmp[0];
                // The scan starts at index 1 so there is always a preceding character to test for
                // a digit.
                for (int i = 1; i < sub.Length; i++)
                {
                    if (sub[i] == 'l' || sub[i] == 'L')
                    {
                        if (sub[i - 1] >= '0' && sub[i - 1] <= '9')
                        {
                            tmp[0] = sub.Substring(0, i);
                            break;
                        }
                    }
                }                
            }            
            // Walks back from the last field and stops at the first one that is not exactly "0";
            // field 0 is always kept.
            int count = tmp.Length - 1;
            for(; count > 0; count--)
            {
                if(tmp[count] != "0")
                {
                    break;
                }
            }
            String ret = tmp[0];
            for(int i=1; i<=count; i++)
            {
                ret += ",";
                ret += tmp[i];
            }
            return ret;
        }

    }
}

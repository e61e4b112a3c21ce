/*
 * Wraps a dictionary from int keys to int values, where a missing key reads as 0 and setting a key
 * inserts or overwrites it. CopyFrom replaces the whole map with a copy of another map or
 * dictionary.
 */
using System.Collections.Generic;

namespace DalraDor
{
    public class IntMap
    {
        public Dictionary<int, int> map { get; private set; }
        public IntMap()
        {
            this.map = new Dictionary<int, int>();
        }
        /// <summary>
        /// int変数の全消去
        /// </summary>
        public void Clear()
        {
            this.map.Clear();
        }

        /// <summary>
        /// int変数の設定
        /// </summary>
        public void Set(int bank, int no)
        {
            if (this.map.ContainsKey(bank) == true)
            {
                this.map[bank] = no;
                return;
            }
            this.map.Add(bank, no);
        }

        /// <summary>
        /// int変数の取得
        /// </summary>
        public int Get(int bank)
        {
            if (this.map.ContainsKey(bank) == true)
            {
                return this.map[bank];
            }
            // Missing keys read as 0, so a stored 0 and an unset key look the same.
            return 0;
        }
        /// <summary>
        /// IntMap のコピー
        /// </summary>
        public void CopyFrom(IntMap from)
        {
            // A null source is ignored and the current contents stay. Otherwise the map is
            // replaced by a new dictionary, so later changes to the source do not show here.
            if(from != null)
            {
                this.map = new Dictionary<int, int>(from.map);
            }
        }
        /// <summary>
        /// int変数の取り込み
        /// </summary>
        public void CopyFrom(Dictionary<int, int> from)
        {
            if (from != null)
            {
                this.map = new Dictionary<int, int>(from);
            }
        }
    }
}

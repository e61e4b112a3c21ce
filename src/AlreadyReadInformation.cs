/*
 * Tracks, per scene name, the furthest step reached so far, so callers can ask whether a step was
 * already read. Scene names are lowercased on every write and lookup, and the whole map can be
 * copied out for saving and replaced on loading.
 */
using System;
using System.Collections.Generic;

namespace DalraDor
{
    /// <summary>
    /// 読み位置管理クラス
    /// </summary>
    public class AlreadyReadInformation : SingletonClass<AlreadyReadInformation>
    {
        /// <summary>
        /// Maps each lowercased scene name to the highest step recorded for it.
        /// </summary>
        private Dictionary<String, int> readInfo = new Dictionary<String, int>();

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~AlreadyReadInformation()
        {
        }

        /// <summary>
        /// 読み位置の登録
        /// </summary>
        public void UpdateInformation(string scene, int step)
        {
            string lowscene = scene.ToLower();
            // Only raises the stored step: updating scene "A" with 5 and then with 3 leaves 5.
            if (readInfo.ContainsKey(lowscene))
            {
                if (readInfo[lowscene] < step)
                {
                    readInfo[lowscene] = step;
                }
            }
            else
            {
                readInfo.Add(lowscene, step);
            }
        }

        /// <summary>
        /// 指定位置まで読み済みか？
        /// </summary>
        public bool IsAlreadyRead(string scene, int step)
        {
            string lowscene = scene.ToLower();
            if (readInfo.ContainsKey(lowscene))
            {
                // The test is strictly greater: with 5 stored, step 4 counts as read and step 5
                // does not; an unknown scene is never read.
                if (readInfo[lowscene] > step)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 読み位置の保存
        /// </summary>
        public Dictionary<String, int> Export()
        {
            Dictionary<String, int> data = new Dictionary<String, int>(readInfo);
            return data;
        }

        /// <summary>
        /// 読み位置の復元
        /// </summary>
        public void Import(Dictionary<String, int> data)
        {
            readInfo.Clear();
            // Keys are taken as given, not lowercased; Export writes lowercase keys, so its output
            // round-trips.
            readInfo = new Dictionary<string, int>(data);
        }
    }
}

/*
 * Caches decoded ATX images by lower-cased file name, within a total budget of 256 MB. Rank holds
 * the names in use order: index 0 is the next to be evicted, and new entries go to the end. Cache
 * maps each name to the image and its size, and dataSizeCurrent is their total. Add evicts from
 * the front of Rank until the new image fits. Clear and eviction dispose the images they drop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;


namespace DalraDor
{
    /// <summary>
    /// システム標準の画像バッファキャッシング機構
    /// </summary>
    class ImageCacheManager : SingletonClass<ImageCacheManager>
    {
        /// <summary>
        /// Index 0 is the oldest entry and is evicted first. New names are appended.
        /// </summary>
        private List<string> Rank = new List<string>();

        private Dictionary<string, CacheData> Cache = new Dictionary<string, CacheData>();
        private int dataSizeCurrent = 0;
        private const int dataSizeMax = 268435456; // 256MB

        /// <summary>
        /// dataSizeCurrent is reset here.
        /// </summary>
        public void Clear()
        {
            Rank.Clear();
            foreach (CacheData tmp in Cache.Values)
            {
                if (tmp.Atx != null)
                {
                    tmp.Atx.Dispose();
                }
            }
            Cache.Clear();
            dataSizeCurrent = 0;
        }

        public void Add(string filename, AtxImageBase atx)
        {
            int dataSize = atx.DataSize;
            // A size of 0 or less, or one at or above the whole budget, is not stored. The image
            // is then neither cached nor disposed here.
            if (dataSize <= 0 || dataSize >= dataSizeMax)
            {
                return;
            }

            // Keys are lower-cased here and in Get, so "A.atx" and "a.atx" share one entry.
            filename = filename.ToLower();

            if (IsExist (filename))
            {
                // 同じデータが既に割り当てられている場合はランクを上にする
                MoveCacheTop(filename);
                return;
            }

            CacheData data = new CacheData();

            data.Atx = atx;
            data.dataSize = dataSize;

            // Evicts the oldest entries until the new one fits. For example, with 250 MB held and
            // 10 MB to add, eviction continues until at most 246 MB remains. If eviction returns
            // false, the new image is not added.
            while (dataSizeCurrent + dataSize > dataSizeMax)
            {
                if (EraseBottomCache() == false)
                {
                    return;
                }
            }

            Rank.Add(filename);
            Cache.Add(filename, data);
            dataSizeCurrent += dataSize;
        }

        /// <summary>
        /// A lookup does not change the entry's position in Rank.
        /// </summary>
        public AtxImageBase Get(string filename)
        {
            filename = filename.ToLower();

            if (Cache.ContainsKey(filename))
            {
                return Cache[filename].Atx;
            }

            return null;
        }

        private bool IsExist(string filename)
        {
            foreach (string checkFilename in Rank)
            {
                if (checkFilename == filename)
                {
                    return true;
                }
            }
            return false;
        }

        private void MoveCacheTop(string filename)
        {
            for (int i = 1; i < Rank.Count; ++i)
            {
                if (filename == Rank[i])
                {
                    Rank.RemoveAt(i);
                    Rank.Add(filename);
                    return;
                }
            }
        }

        /// <summary>
        /// Disposes the oldest image, subtracts its size and removes it from both collections. A
        /// Rank name with no Cache entry is only removed, and the method still returns false.
        /// </summary>
        private bool EraseBottomCache()
        {
            if (Rank.Count == 0)
            {
                return false;
            }
            if (!Cache.ContainsKey(Rank[0]))
            {
                // 見つからなくなってしまったキャッシュは、ランクから消すだけ
                Rank.RemoveAt(0);
                return false;
            }

            string filename = Rank[0];
            CacheData data = Cache[filename];
            if (data.Atx != null)
            {
                data.Atx.Dispose();
            }
            dataSizeCurrent -= data.dataSize;

            Cache.Remove(filename);
            Rank.RemoveAt(0);

            return true;
        }

        /// <summary>
        /// dataSize is recorded at Add time, so eviction subtracts exactly what was added.
        /// </summary>
        class CacheData
        {
            public AtxImageBase Atx;
            public int dataSize;
        }
    }
}

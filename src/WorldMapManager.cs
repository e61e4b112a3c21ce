/*
 * Keeps two registries, one of layer sets and one of VRAM objects, each held in a LockIndexedList.
 * Adding an object computes its world-map rectangle and passes it to the object's
 * OnChangeWorldMap. Layer sets get a rectangle centred on the screen. VRAM objects get one placed
 * from SystemData.VramBasePosition by their VRAM position and size. LockIndexedList reuses null
 * slots before appending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
    public class WorldMapManager : SingletonClass<WorldMapManager>
    {
        public WorldMapLayerSetManager LayerSet { get; private set; } = new WorldMapLayerSetManager();
        public WorldMapVramManager Vram { get; private set; } = new WorldMapVramManager();

        public class WorldMapLayerSetManager : WorldMapManagerBase<CsLayerSet>
        {
            public override void UpdateMapping(CsLayerSet layerSet)
            {
                // Objects that are not registered are ignored, so Add must come before any update.
                if (objectList.IndexOf(layerSet) < 0)
                {
                    return;
                }

                WorldMapArea ma;
                // Half the screen size places the rectangle on the origin with Y pointing up. For
                // example, 1280×720 gives Min (-640, 360) and Max (640, -360).
                Vector2 offset = SingletonClass<Config.ConfigData>.Instance.systemSetting.ScreenSize / 2;

                ma.Min = new Vector3(-offset.x, offset.y, 0);
                ma.Max = new Vector3(offset.x, -offset.y, 0);
                layerSet.OnChangeWorldMap(ma);
            }
        }

        public class WorldMapVramManager : WorldMapManagerBase<CsVram>
        {
            public override void UpdateMapping(CsVram vram)
            {
                if (objectList.IndexOf(vram) < 0)
                {
                    return;
                }

                WorldMapArea ma = new WorldMapArea();
                Vector2Int vp = vram.VramPosition;

                // The VRAM position is added on X and subtracted on Y. For example, base (0, 0)
                // and position (100, 50) give Min (100, -50, 0).
                ma.Min = new Vector3(SingletonClass<SystemData>.Instance.VramBasePosition.x + vp.x, SingletonClass<SystemData>.Instance.VramBasePosition.y - vp.y, 0);
                // Max is Min plus the size with Y flipped, as in the layer set mapping.
                ma.Max = ma.Min + (Vector3Int)vram.VramSize.FlipY();
                vram.OnChangeWorldMap(ma);
            }
        }
    }

    public class WorldMapManagerBase<T> where T : class
    {
        /// <summary>
        /// An object already in the list keeps its index. The mapping is recomputed on every Add,
        /// duplicates included.
        /// </summary>
        public int Add(T obj)
        {
            int ret = objectList.Set(obj);
            
            UpdateMapping(obj);
            return ret;
        }

        public bool Remove(T obj)
        {
            return objectList.Remove(obj);
        }

        public virtual void UpdateMapping(T obj) { }

        protected LockIndexedList<T> objectList = new LockIndexedList<T>();
    }

    public class LockIndexedList<T> where T : class
    {
        /// <summary>
        /// An index out of range gives null instead of throwing.
        /// </summary>
        public T this[int index]
        {
            get
            {
                T ret;

                try
                {
                    ret = objectList[index];
                }
                catch
                {
                    ret = null;
                }
                return ret;
            }
        }

        public int IndexOf(T obj)
        {
            return objectList.IndexOf(obj);
        }

        /// <summary>
        /// Returns the object's existing index, else fills the first null slot, else appends. For
        /// example, with [a, null, c], Set(d) returns 1.
        /// </summary>
        public int Set(T obj)
        {
            int index = objectList.IndexOf(obj);

            if (index >= 0)
            {
                return index;
            }

            index = objectList.IndexOf(null);
            if (index >= 0)
            {
                objectList[index] = obj;
                return index;
            }

            index = objectList.Count;
            objectList.Add(obj);
            return index;
        }

        /// <summary>
        /// List.Remove takes out the first matching entry and shifts later entries down one place,
        /// so indexes handed out earlier for those entries move.
        /// </summary>
        public bool Remove(T obj)
        {
            return objectList.Remove(obj);
        }

        List<T> objectList = new List<T>();
    }
}

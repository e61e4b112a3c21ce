/*
 * Registers layer sets by their GameObject name and tracks one default set per kind (2D, 3D,
 * novel, UI, Fes), which other code reaches through the singleton. Initialize registers the
 * scene's sets, adds them to the world map manager, picks defaults by LayerSetType and applies the
 * configured screen size. ChangeResolution recomputes the screen area and passes it to every
 * registered set, which recenters each of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// LayerSetクラスを管理する
    /// </summary>
    public class LayerSetManager : KeyManager<LayerSetManager, CsLayerSet>
    {
        public Visual2DLayerSet DefaultVisual2DLayerSet { get; private set; } = null;
        public Visual3DLayerSet DefaultVisual3DLayerSet { get; private set; } = null;
        public NovelLayerSet DefaultNovelLayerSet { get; private set; } = null;
        public UILayerSet DefaultUILayerSet { get; private set; } = null;
        public FesLayerSet DefaultFesLayerSet { get; private set; } = null;

        private Vector2 ScreenResolution;
        private Vector3 ResolutionOffset;

        public LayerSetManager()
        {
        }

        /// <summary>
        /// Names must be unique: a set whose GameObject name is already registered is skipped
        /// entirely, so it is neither a default candidate nor added to WorldMapManager.
        /// </summary>
        public void Initialize(CsLayerSet[] layerSets)
        {
            foreach (var layerSet in layerSets)
            {
                var name = layerSet.gameObject.name;
                if (ContainsKey(name))
                {
                    continue;
                }
                Add(name, layerSet);
                SingletonClass<WorldMapManager>.Instance.LayerSet.Add(layerSet);
            }

            // Each default is the first registered set of that LayerSetType. The as cast yields
            // null when that first set is not of the expected class, and a kind with no sets keeps
            // its previous value.
            var v2 = GetLayerSets(LayerSetType.Visual2D);
            if (v2.Count > 0)
            {
                DefaultVisual2DLayerSet = v2[0] as Visual2DLayerSet;
            }

            var v3 = GetLayerSets(LayerSetType.Visual3D);
            if (v3.Count > 0)
            {
                DefaultVisual3DLayerSet = v3[0] as Visual3DLayerSet;
            }

            var novel = GetLayerSets(LayerSetType.Novel);
            if (novel.Count > 0)
            {
                DefaultNovelLayerSet = novel[0] as NovelLayerSet;
            }

            var ui = GetLayerSets(LayerSetType.UI);
            if (ui.Count > 0)
            {
                DefaultUILayerSet = ui[0] as UILayerSet;
            }

            var fes = GetLayerSets(LayerSetType.Fes);
            if (fes.Count > 0)
            {
                DefaultFesLayerSet = fes[0] as FesLayerSet;
            }

            // リゾリューションを反映
            ChangeResolution(SingletonMonoBehaviour<DalraDor>.Instance.ConfigData.systemSetting.ScreenSize);
        }

        /// <summary>
        /// Builds a new list on each call, in the registry's iteration order.
        /// </summary>
        public IReadOnlyList<CsLayerSet> GetLayerSets(LayerSetType type)
        {
            var list = new List<CsLayerSet>();
            foreach(var x in objectList)
            {
                var l = x.Value;
                if(l.LayerSetType == type)
                {
                    list.Add(l);
                }
            }

            return list;
        }

        /// <summary>
        /// Registers the set when its name is new. When the name is taken, the registry keeps the
        /// existing entry, but the default may still point to this set. With isOverWrite false, a
        /// default is filled only when it is empty.
        /// </summary>
        public void SetDefaultLayerSet(CsLayerSet layerSet, bool isOverWrite = true)
        {
            var name = layerSet.gameObject.name;
            if (!ContainsKey(name))
            {
                Add(name, layerSet);
            }

            var fes = layerSet as FesLayerSet;
            if (fes != null)
            {
                if (isOverWrite || DefaultFesLayerSet == null)
                {
                    DefaultFesLayerSet = fes;
                }
                return;
            }

            // UI is tested before Visual2D because UILayerSet derives from Visual2DLayerSet; in
            // the other order a UI set would become the 2D default.
            var ui = layerSet as UILayerSet;
            if (ui != null)
            {
                if (isOverWrite || DefaultUILayerSet == null)
                {
                    DefaultUILayerSet = ui;
                }
                return;
            }

            var novel = layerSet as NovelLayerSet;
            if (novel != null)
            {
                if (isOverWrite || DefaultNovelLayerSet == null)
                {
                    DefaultNovelLayerSet = novel;
                }
                return;
            }

            var v2 = layerSet as Visual2DLayerSet;
            if (v2 != null)
            {
                if (isOverWrite || DefaultVisual2DLayerSet == null)
                {
                    DefaultVisual2DLayerSet = v2;
                }
                return;
            }

            // A set matching none of these classes is registered but becomes no default.
            var v3 = layerSet as Visual3DLayerSet;
            if (v3 != null)
            {
                if (isOverWrite || DefaultVisual3DLayerSet == null)
                {
                    DefaultVisual3DLayerSet = v3;
                }
                return;
            }
        }

        /// <summary>
        /// 解像度を変更する
        /// </summary>
        /// <param name="resolution"></param>
        public void ChangeResolution(Vector2 resolution)
        {
            // Min is (-width/2, height/2, 0), so 1920 by 1080 gives (-960, 540, 0); Max adds the
            // resolution with FlipY applied.
            ScreenResolution = resolution;
            ResolutionOffset.Set(-ScreenResolution.x / 2, ScreenResolution.y / 2, 0);

            WorldMapArea wmArea0;
            wmArea0.Min = ResolutionOffset;
            wmArea0.Max = ResolutionOffset + (Vector3)resolution.FlipY();

            // Every registered set, default or not, receives the new area.
            foreach (var layerSet in objectList)
            {
                layerSet.Value.OnChangeWorldMap(wmArea0);
            }
        }
    }
}

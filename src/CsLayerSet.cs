/*
 * Base MonoBehaviour for a named group of layers: Awake builds a root CsLayer, Update forwards to
 * it, and destruction disposes it. Its transform follows the center of the current world map area
 * plus an adjustable offset.
 */
using UnityEngine;

namespace DalraDor
{
    public class CsLayerSet : MonoBehaviour, IKeyName
    {
        private Vector3 worldPositionOffset = Vector3.zero;

        private CsLayer rootLayer = null;
        public string Name { get; protected set; }
        public CsLayer RootLayer => rootLayer;

        protected virtual void Dispose()
        {
            rootLayer?.Dispose();
        }

        /// <summary>
        /// Last position applied to the transform; starts at the origin.
        /// </summary>
        private Vector3 worldPosition = new Vector2(0, 0);

        public CsLayerSet()
        {
            LayerSetType = LayerSetType.Unknown;
        }

        protected virtual void Awake()
        {
            rootLayer = new CsLayer();
            rootLayer.SetRootLayer(this);
        }

        protected virtual void Start() { }

        protected virtual void Update()
        {
            rootLayer?.Update();
        }

        protected virtual void OnDestroy()
        {
            Dispose();
        }

        public LayerSetType LayerSetType { get; protected set; }
        public string KeyName { get; private set; }

        public void UpdateKeyName(string keyName)
        {
            KeyName = keyName;
        }

        /// <summary>
        /// The target is the center of the area plus the offset, so Min (-960, 540, 0) and Max
        /// (960, -540, 0) give (0, 0, 0).
        /// </summary>
        public virtual void OnChangeWorldMap(WorldMapArea area)
        {
            var pos = (area.Min + area.Max) / 2;
            pos += worldPositionOffset;
            SetWorldPosition(pos);
        }

        /// <summary>
        /// The transform, children included, moves only when the position actually changes.
        /// </summary>
        private void SetWorldPosition(Vector3 pos)
        {
            if(worldPosition != pos)
            {
                transform.ChangeLocalPositionWithChildren(pos);
                worldPosition = pos;
            }
        }

        public virtual void Reset() { }

        /// <summary>
        /// LayerSetの原点をずらす処理
        /// </summary>
        /// <param name="pos"></param>
        public void SetOffsetWorldPosition(Vector3 pos)
        {
            if(worldPositionOffset == pos)
            {
                return;
            }

            // Only the change in offset is applied to the current position: moving the offset from
            // (0,0,0) to (10,0,0) shifts a set at (0,0,0) to (10,0,0). The stored offset also
            // feeds later OnChangeWorldMap calls.
            var baseSabun = pos - worldPositionOffset;
            worldPositionOffset = pos;
            pos = worldPosition + baseSabun;

            SetWorldPosition(pos);
        }
    }
}

/*
 * A Visual2DLayerSet that reports itself as the UI type named "UILayerSet"; its empty Start
 * replaces the base Start rather than calling it.
 */
using UnityEngine;

namespace DalraDor
{
    public class UILayerSet : Visual2DLayerSet
    {
        public UILayerSet()
        {
            LayerSetType = LayerSetType.UI;
            Name = "UILayerSet";
        }

        protected override void Start()
        {
        }

        protected override void Update()
        {
            base.Update();
        }
    }
}

/*
 * Layer set that reports itself as the Novel type with the name "NovelLayerSet"; its Awake, Start
 * and Update add nothing beyond the base set, which builds and updates the root layer.
 */
using UnityEngine;

namespace DalraDor
{
    public class NovelLayerSet : CsLayerSet
    {
        [SerializeField]
        private string LayerSetName;

        public NovelLayerSet()
        {
            LayerSetType = LayerSetType.Novel;
            Name = "NovelLayerSet";
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }

        private void Initialize()
        {
        }
    }
}

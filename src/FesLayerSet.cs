/*
 * Layer set that reports itself as the Visual2D type with the name "Fes". On Awake it creates an
 * unnamed child object carrying a CsMask bound to this set, exposed as TransitionMask.
 */
using UnityEngine;

namespace DalraDor
{
    public class FesLayerSet : CsLayerSet
    {
        public CsMask TransitionMask { get; private set; } = null;

        protected override void Awake()
        {
            base.Awake();
            // Runs after base.Awake so the root layer already exists when the mask is set up.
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

        public FesLayerSet()
        {
            LayerSetType = LayerSetType.Visual2D;
            Name = "Fes";
        }

        private void Initialize()
        {
            var go = gameObject.CreateChild((string)null);
            TransitionMask = go.AddComponent<CsMask>();
            TransitionMask.Initialize(this);
        }
    }
}

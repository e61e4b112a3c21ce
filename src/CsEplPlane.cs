/*
 * Base effect plane that stores a playback speed and ties finalization to Dispose.
 */
using DalraDor.File;
using DalraDor.Status;

using UnityEngine;

using FontAssets;

namespace DalraDor
{
    public class CsEplPlane : CsPlaneBase
    {
        protected float effSpeed = 1.0f;    // エフェクトの再生速度
                                            // コンストラクタ
        public CsEplPlane()
            : base()
        {
            LayerType = LayerType.EplPlane;
        }
        public override void Dispose()
        {
            base.Dispose();
            // Disposing explicitly stops the finalizer from running Dispose a second time; derived
            // Dispose overrides reach this through base.Dispose.
            System.GC.SuppressFinalize(this);
        }

        /// <summary> デストラクタ </summary>
        ~CsEplPlane()
        {
            // Disposeを呼ぶ
            Dispose();
        }

        /// <summary> エフェクト再生速度 </summary>
        public virtual void SetEffectSpeed( float speed )
        {
            effSpeed = speed;
        }
    }
}

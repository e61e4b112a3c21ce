/*
 * Shows a captured graphic on a plane under the root layer of the default layer set, at priority
 * 900. Create always releases any earlier texture and plane before building new ones. Destroy only
 * reserves the release, and the texture and plane are freed when CheckDestroy is next called or
 * when the finalizer runs.
 */
namespace DalraDor
{
    //====================================================
    //========================================下地画像
    //====================================================
    public class BaseImage
    {
        private CsGraphicCaptureTexture captureTexture;
        private CsCapturePlane capturePlane;
        /// <summary>
        /// Set by Destroy and read by CheckDestroy, so a release asked for at any time takes effect
        /// at the point where the owner calls CheckDestroy.
        /// </summary>
        private bool ReserveDestroy;

        ~BaseImage()
        {
            _Destroy();
        }

        //【作成】
        public void Create()
        {
            // Releases any texture and plane from an earlier Create so that calling Create again
            // replaces them instead of leaving them held.
            _Destroy();
            float value = -50f;
            captureTexture = new CsGraphicCaptureTexture();
            captureTexture.Capture(value, 0, 0, 0f);
            capturePlane = new CsCapturePlane();
            capturePlane.SetTexture(CsCapturePlane.RenderMode.Rdraw, captureTexture, null);
            capturePlane.SetPriority(900f);
            capturePlane.SetStatusDisplay(true);
            capturePlane.SetParentLayer(KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultFesLayerSet.RootLayer);
        }

        //【破棄予約】
        public void Destroy()
        {
            // Only marks the image; the texture and plane stay alive and visible until the next
            // CheckDestroy call.
            ReserveDestroy = true;
        }

        //【破棄予約の確認】
        public void CheckDestroy()
        {
            if (ReserveDestroy)
            {
                _Destroy();
            }
        }

        //【破棄】
        private void _Destroy()
        {
            if (captureTexture != null)
            {
                captureTexture.Dispose();
            }
            if (capturePlane != null)
            {
                capturePlane.Dispose();
            }
            // Clearing the fields turns Show into a no-op and stops a later _Destroy from
            // disposing the same objects twice; resetting ReserveDestroy makes each reservation
            // fire once.
            captureTexture = null;
            capturePlane = null;
            ReserveDestroy = false;
        }

        //【表示切替】
        public void Show(bool show)
        {
            // Before Create or after a release there is no plane, so the call is ignored.
            if (capturePlane != null)
            {
                capturePlane.Status.IsDisplay = show;
            }
        }
    }
}

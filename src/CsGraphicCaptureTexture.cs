using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// 描画クラス.
    /// </summary>
    public class CsGraphicCaptureTexture : CsGraphicRenderTexture
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public CsGraphicCaptureTexture()
            : base()
        {
        }

        /// <summary>
        /// ファイナライザ.
        /// </summary>
        ~CsGraphicCaptureTexture()
        {
            // Engine objects may only be touched on the main thread, so nothing is released here.
        }
        /// <summary>
        /// 破棄.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
        /// <summary>
        /// 初期化.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// グラフィック情報の初期化.
        /// </summary>
        public override void ClearGraphic()
        {
            base.ClearGraphic();
        }
        /// <summary>
        /// 画像をキャプチャー.
        /// </summary>
        /// <param name="near"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="size"></param>
        public bool Capture(float near, int width = 0, int height = 0, float size = 0.0f)
        {
            // 限界描画距離.
            nearZ = near;

            // 描画範囲を設定.
            Camera cam = null;
            if (renderTexture == null)
            {
                // 自前でカメラを追加できるようにする.
                // 描画先のフレームバッファを作成.
                CreateRenderTexture(width, height);

                // A size of 0 uses half the texture height, e.g. 360 for a 720 pixel target, as
                // the camera size.
                if (size == 0.0f)
                {
                    size = renderTexture.height / 2;
                }

                // レンダリング用のカメラを作成.
                cam = CreateRenderCamera((float)nearZ, size);
                if (cam != null)
                {
                    cam.targetTexture = renderTexture;
                }
            }
            else
            {
                // Later calls reuse the camera made on the first capture; the width, height and
                // size passed are ignored.
                cam = cameraObject.GetComponent<Camera>();
            }

            if (cam != null)
            {
                // レンダリングを指示.
                cam.Render();

                // キャプチャ用のカメラは無効化.
                cam.enabled = false;
            }

            // Always true, even when no camera was found and nothing was drawn.
            return true;
        }
    }
}

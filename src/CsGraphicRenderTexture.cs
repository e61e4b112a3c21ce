/*
 * A graphic whose image is a RenderTexture created in code rather than a loaded file, together
 * with an optional camera that can draw into it. CreateRenderTexture should run before
 * CreateRenderCamera, because the camera takes its aspect from the texture and falls back to 1
 * without one. Dispose destroys the camera object and releases and destroys the texture.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace DalraDor
{
    /// <summary>
    /// ロードしない定義のテクスチャ（Renderデータをそのまま流用する場合などに使用する）
    /// </summary>
    public class CsGraphicRenderTexture : CsGraphic
    {
		public float nearZ { get; protected set; }
		public RenderTexture renderTexture { get; protected set; }
		protected GameObject cameraObject;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
		public CsGraphicRenderTexture()
        {
			
        }

        /// <summary>
        /// 破棄
        /// </summary>
        override public void Dispose()
        {
            base.Dispose();

            if (cameraObject != null)
            {
                UnityEngine.Object.Destroy(cameraObject);
            }
            // Release frees the texture's GPU memory, and Destroy then removes the engine object
            // itself.
            if (renderTexture != null)
            {
                renderTexture.Release();
                UnityEngine.Object.Destroy(renderTexture);
            }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CsGraphicRenderTexture()
        {
            // Engine objects may only be touched on the main thread, so nothing is released here.
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        override protected void Initialize()
        {
            // 初期化表示.
            newVisualStatus.Tone = Color.white;

            // Toneを変更を有効化にしておかないと、白飛びが起きます。
            enableAutoTone = true;
        }

        /// <summary>
        /// 画像の削除
        /// </summary>
        override public void ClearGraphic()
        {
            base.ClearGraphic();
			
			if(renderTexture != null)
			{
				// Only the GPU memory is released and the object is kept; Unity recreates a
				// released RenderTexture when it is used again.
				renderTexture.Release();
			}
        }

        /// <summary>
        /// ダミーテクスチャの作成
        /// 解像度分だけ作成
        /// </summary>
        public void CreateRenderTexture(int width = 0, int height = 0)
        {
            // The texture is built once; later calls keep the existing one whatever sizes they
            // pass.
            if (this.renderTexture == null)
            {                
                Vector2 resolution = SystemData.Instance.ScreenResolution;

                int width2 = 1;
                while(width2 < (int)resolution.x){
                    width2 <<= 1;
                }
                int height2 = 1;
                while (height2 < (int)resolution.y)
                {
                    height2 <<= 1;
                }

                // The side is the next power of two covering both screen sides, made square: a
                // 1920x1080 screen gives 2048 and 2048, so a 2048x2048 texture.
                if(width2 < height2)
                {
                    width2 = height2;
                }
                else
                {
                    height2 = width2;
                }
                
                // Explicit sizes replace the computed square only when both are nonzero.
                if(width != 0 && height != 0)
                {
                    width2 = width;
                    height2 = height;
                }

                this.renderTexture = new RenderTexture(width2, height2, 16, RenderTextureFormat.ARGB32);
            }            
        }

        /// <summary>
        /// カメラの作成
        /// </summary>
        /// <param name="near"></param>
        /// <returns></returns>
		public Camera CreateRenderCamera(float near, float orthographicSize)
		{
			Camera camera = null;
			
			// Only the first call builds a camera; later calls return null because the object
			// already exists.
			if(cameraObject == null)
			{
				Camera baseMainCamera = Camera.main;

				// 新規カメラオブジェクトを生成
				cameraObject = new GameObject("RenderCamera");
				camera = cameraObject.AddComponent<Camera>();
				// The new camera starts with the main camera's settings, and the lines below then
				// override the ones this texture needs.
				camera.CopyFrom(baseMainCamera);

				cameraObject.transform.position = baseMainCamera.transform.position;
				camera.enabled = true;
                camera.orthographicSize = orthographicSize;
                if (renderTexture != null)
                {
                    camera.aspect = (float)renderTexture.width / (float)renderTexture.height;
                }
                else
                {
                    camera.aspect = 1.0f;
                }
				camera.rect = new Rect(0, 0, 1, 1);
				camera.clearFlags = CameraClearFlags.SolidColor;
				camera.backgroundColor = new Color(0, 0, 0, 1);
                // The near plane is measured from the camera's z: a camera at z -10 with near 1
                // gets 10 + -1 = 9.
                camera.nearClipPlane = -cameraObject.transform.position.z + -near;
                camera.farClipPlane = 10000.0f;
			}

			return camera;
		}

    }
}

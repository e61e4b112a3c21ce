/*
 * A graphic that shows one texture through a SimpleImageGameObject component created in Initialize
 * under the base graphic object. SetImage, plane changes, rendering order and the bounding box all
 * go through that component and do nothing or return defaults when it is missing. Saving writes
 * the file name under the "filename" key, which is also added to the list of save keys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalraDor.Status;
using DalraDor.File;

namespace DalraDor
{
	/// <summary>
	/// キャラグラフィック
	/// </summary>
	public class CsGraphicSimpleTexture : CsGraphic
	{
		public SimpleImageGameObject SimpleImageGameObject { get; private set; }
		
		// ファイル名.
		public string FileName { get; private set; } = "";

		// セーブデータキー
		private const string strFilename    = "filename";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CsGraphicSimpleTexture()
		{
		}

		/// <summary>
		/// 破棄
		/// </summary>
		override public void Dispose()
		{
            // Unlike the mesh-packing graphic, which only clears its component, this destroys the
            // whole image object before base disposal.
            if (GraphicImageGameObject != null)
            {
				// The object is set to null after Destroy, so a second Dispose call skips it.
				GameObject.Destroy(GraphicImageGameObject);
                GraphicImageGameObject = null;
            }
			base.Dispose();
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~CsGraphicSimpleTexture()
		{
			// Engine objects may only be touched on the main thread, so nothing is released here.
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		override protected void Initialize()
		{
			base.Initialize();

			GraphicImageGameObject = new GameObject();
            
            this.SimpleImageGameObject 
                = GraphicImageGameObject.AddComponent<SimpleImageGameObject>();
            // The component receives this graphic as its owner before it is parented.
            this.SimpleImageGameObject.Initialize(this);
            
			this.SimpleImageGameObject.transform.SetParent(GraphicBaseGameObject.transform, false);
		}
		/// <summary>
		/// ゲームオブジェクトの破棄
		/// </summary>
		private void DestroyObject()
		{
		}

        /// <summary>
        /// 画像の削除
        /// </summary>
        override public void ClearGraphic()
        {
            base.ClearGraphic();
            if (SimpleImageGameObject != null)
            {
                SimpleImageGameObject.ClearObject();
            }
        }

        public override void Invalidate(CommonVisualStatus visualStatus)
        {
            base.Invalidate(visualStatus);
        }
        
        
        override public void UpdateStatus()
        {
            base.UpdateStatus();
        }

        /// <summary>
        /// テクスチャ画像の設定
        /// </summary>
        /// <param name="texture"></param>
        public bool SetImage(Texture2D texture)
        {
            // Returns false before Initialize has created the component; otherwise the component's
            // own result is passed on.
            if (SimpleImageGameObject == null)
            {
                return false;
            }

            var visualStatus = VisualStatusSet;

            return SimpleImageGameObject.SetImage( texture );
        }

        /// <summary>
        /// 親プレーンの設定
        /// </summary>
        /// <param name="plane">親プレーン</param>
        public override bool SetLinkPlane(CsPlane plane)
        {
            base.SetLinkPlane(plane);
            
            if (SimpleImageGameObject != null)
            {
                // The plane change is forwarded only when the component exists, but the method
                // reports true either way.
                SimpleImageGameObject.ChangePlane(plane);
            }

            return true;
        }

        // 差分情報の更新
        private void SetRectangles()
        {
            var state = newVisualStatus as GraphicVisualStatus;
            if (state == null)
            {
                return;
            }
            // The status list is replaced with a copy of the component's rectangles rather than
            // appended to, so later changes to the component's list do not affect the status.
            state.RectangleList = new List<RectInt>(SimpleImageGameObject.RectangleList);
        }

        /// <summary>
        /// カラーモード設定
        /// </summary>
        /// <param name="mode"></param>
        override public void SetColorMode(ColorMode mode)
        {
            base.SetColorMode(mode);
        }

        /// <summary>
        /// レベル設定
        /// </summary>
        /// <param name="level"></param>
        override public void SetBlurLevel(float level)
        {
            base.SetBlurLevel(level);
        }

        /// <summary>
        /// 画像サイズの取得
        /// </summary>
        /// <returns></returns>
        override public Rect GetBoundingBox()
        {
            // Without a component the bounding box is Rect.zero.
            Rect rect = Rect.zero;

            if (SimpleImageGameObject != null)
            {
                rect = SimpleImageGameObject.boundingBox;
            }

			return rect;
        }

        /// <summary>
        /// レンダリング優先度設定
        /// </summary>
        /// <returns></returns>
        public void SetRenderingOrder(int order)
        {
            // The order is forwarded only to the component; with no component the call does
            // nothing.
            if(SimpleImageGameObject != null)
            {
                SimpleImageGameObject.SetRenderingOrder(order);
            }
        }

        /// <summary>
        /// セーブデータの書き込み
        /// </summary>
        public override void OnSaveData(SaveBuffer saveBuffer)
        {
            base.OnSaveData(saveBuffer);
            // The file name is written under the same key that GetSavePackKeys adds, and it is an
            // empty string unless it has been set.
            saveBuffer.SetString(strFilename, FileName);
        }

        /// <summary>
        /// セーブデータの再構成
        /// </summary>
        public override bool OnLoadData(SaveBuffer saveBuffer)
        {
            return base.OnLoadData(saveBuffer);
        }

        /// <summary>
        /// セーブデータのキーリストを取得
        /// </summary>
        /// <returns></returns>
        public override List<string> GetSavePackKeys()
        {
            List<string> keys = base.GetSavePackKeys();
            // The base keys are extended with the file-name key so that it matches what OnSaveData
            // writes.
            keys.Add(strFilename);
            return keys;
        }
    }
}

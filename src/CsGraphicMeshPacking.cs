/*
 * A graphic built from mesh containers that are registered by id and drawn through one
 * PackingImageGameObject component. Initialize creates that component on a new game object under
 * the base graphic object, so calls before it find the component null and the guarded ones do
 * nothing. AddMesh hands a container to the component, appends its rectangles to the new visual
 * status and grows boundingBox. Most state changes set updateMesh, and loading saved data clears
 * every registered container.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DalraDor.Status;
using DalraDor.File;

namespace DalraDor
{
	/// <summary>
	/// キャラグラフィック
	/// </summary>
	public class CsGraphicMeshPacking : CsGraphic
	{
		/// <summary>
		/// Created in Initialize and null before that, which is why most members check it before
		/// forwarding.
		/// </summary>
		public PackingImageGameObject PackingImageGameObject { get; private set; }
		private AtxImage atxImage;              // アトリビュートファイル.
		/// <summary>
		/// Starts as a default Rect and only grows, through UnionBoundingBox on each AddMesh;
		/// nothing in this class shrinks or resets it, not even ClearGraphic or OnLoadData.
		/// </summary>
		public Rect boundingBox { get; private set; }       // 矩形の最小枠
		/// <summary>
		/// Set to true by Invalidate, UpdateStatus, SetLinkPlane, AddMesh and UpdateMesh; nothing
		/// in this class sets it back to false.
		/// </summary>
		public bool updateMesh { get; set; }        // メッシュの更新フラグ
		
		// セーブデータキー
		private const string strFilename    = "filename";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CsGraphicMeshPacking()
		{
		}

		/// <summary>
		/// 破棄
		/// </summary>
		override public void Dispose()
		{
            // メッシュコンテナも破棄
            if (PackingImageGameObject != null)
            {
                // The component's contents are cleared before base disposal, but the component
                // itself is not destroyed here.
                PackingImageGameObject.ClearObject();
            }

			base.Dispose();
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~CsGraphicMeshPacking()
		{
			// Engine objects may only be touched on the main thread, so nothing is released here.
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		override protected void Initialize()
		{
			base.Initialize();

			// Created only after base initialization, because it is parented under
			// GraphicBaseGameObject below.
			GraphicImageGameObject = new GameObject();

            this.PackingImageGameObject 
                = GraphicImageGameObject.AddComponent<PackingImageGameObject>();
            // The component receives this graphic as its owner before it is parented.
            this.PackingImageGameObject.Initialize(this);

            // With worldPositionStays false, the object keeps its local transform values relative
            // to the new parent.
            this.PackingImageGameObject.transform.SetParent(this.GraphicBaseGameObject.transform, false);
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
            if (PackingImageGameObject != null)
            {
                PackingImageGameObject.ClearObject();
            }
        }

        public override void Invalidate(CommonVisualStatus visualStatus)
        {
            base.Invalidate(visualStatus);
            // Every invalidation, including the ones made from this class, also marks the mesh for
            // update.
            updateMesh = true;
        }

        override public void UpdateStatus()
        {
            base.UpdateStatus();

            if (PackingImageGameObject != null)
            {
                // The component applies the status first; then both the old and the new visual
                // status are invalidated, and each call sets updateMesh again.
                PackingImageGameObject.ApplyStatus();
                Invalidate(oldVisualStatus);
                Invalidate(newVisualStatus);
            }
            updateMesh = true;
        }

        /// <summary>
        /// 親プレーンの設定
        /// </summary>
        /// <param name="plane">親プレーン</param>
        public override bool SetLinkPlane(CsPlane plane)
        {
            base.SetLinkPlane(plane);
            
            // The plane change is forwarded to the component, and the mesh is flagged even when
            // the component is missing.
            if (PackingImageGameObject != null) PackingImageGameObject.ChangePlane(plane);
            updateMesh = true;
            return true;
        }

        // 差分用画像テーブル
		public void AddMesh(int id, float pri, CsGraphicMeshContainer mesh)
		{
            if (PackingImageGameObject != null)
            {
                // The id is stored on the container before registration, so the container carries
                // the same id the component files it under.
                mesh.referenceId = id;
                PackingImageGameObject.AddMeshContainer(id, pri, mesh);
                // Rectangles and bounds accumulate on every call; adding the same container twice
                // appends its rectangles a second time.
                ApendRectangles(mesh);
                UnionBoundingBox(mesh);
                
                // 親子関係の登録.
                mesh.SetOwner(this);

                // The current Status is invalidated so the added mesh takes part in the next
                // status update.
                Invalidate(Status);   // ステータスの更新
                updateMesh = true;
            }
        }

        public void UpdateMesh(int id)
        {
			// The flag is set even when there is no component; only the container with this id is
			// then updated.
			updateMesh = true;
			if(PackingImageGameObject != null)
			{
				PackingImageGameObject.UpdateMeshContainer(id);
			}
        }

        // メッシュの開放
        public void RerelaseMesh(int id)
        {
              PackingImageGameObject.EraseMeshContainer(id);
        }

        /// <summary>
        /// マテリアルの設定
        /// </summary>
        /// <param name="stencil"></param>
        /// <param name="nonstencil"></param>
        public void SetMaterial(string stencil, string nonstencil)
        {
            PackingImageGameObject.SetMaterial(stencil, nonstencil);
        }

        /// <summary>
        /// 矩形リストに追加
        /// </summary>
        /// <param name="mesh"></param>
        void ApendRectangles(CsGraphicMeshContainer mesh)
        {
            // Rectangles are kept only when newVisualStatus is a GraphicVisualStatus; any other
            // status type silently skips the append.
            var state = newVisualStatus as GraphicVisualStatus;
            if (state == null)
            {
                return;
            }
            if (state.RectangleList == null)
            {
                // The list is created lazily on the first append and reused afterwards, so
                // rectangles from several meshes collect in one list.
                state.RectangleList = new List<RectInt>();
            }
            state.RectangleList.AddRange(mesh.RectangleList);
        }

        /// <summary>
        /// バウンディングボックスの拡張
        /// 現在のルールは矩形の最大サイズ
        /// </summary>
        void UnionBoundingBox(CsGraphicMeshContainer mesh)
        {
            Rect bounds = mesh.GetBoundingBox();
            boundingBox = boundingBox.Union(bounds);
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
            return boundingBox;
        }

        /// <summary>
        /// アトリビュート情報の取得
        /// </summary>
        /// <returns></returns>
        override public AttributeInfo GetAttribute(int id)
        {
            // The result is null when there is no component, the list is null or no entry has the
            // id; the first matching entry is copied field by field into a new AttributeInfo.
            AttributeInfo attribute = null;

            if(PackingImageGameObject != null)
            {
                List<LayoutInfo.AttributeInfo> list = PackingImageGameObject.Attribute;
                if (list != null)
                {
                    foreach (LayoutInfo.AttributeInfo a in list)
                    {
                        if (a.id == id)
                        {
                            attribute = new AttributeInfo();
                            attribute.x = a.x;
                            attribute.y = a.y;
                            attribute.width = a.width;
                            attribute.height = a.height;
                            attribute.color = a.color;
                            break;
                        }
                    }
                }
            }

            return attribute;
        }

        /// <summary>
        /// レンダリング優先度設定
        /// </summary>
        /// <returns></returns>
        override public void SetRenderingOrder(int order)
        {
            base.SetRenderingOrder(order);

            if (PackingImageGameObject != null)
            {
                // The order goes to the base graphic first, then to the component when it exists.
                PackingImageGameObject.SetRenderingOrder(order);
            }
        }

        /// <summary>
        /// その場でレンダリング（ビデオなど一枚絵の時に使用するバフ）
        /// </summary>
        public void RenderingNow()
        {
			if(PackingImageGameObject != null)
			{
				PackingImageGameObject.RenderingNow();
			}
        }

        /// <summary>
        /// セーブデータの書き込み
        /// </summary>
        public override void OnSaveData(SaveBuffer saveBuffer)
        {
            base.OnSaveData(saveBuffer);
        }

        /// <summary>
        /// セーブデータの再構成
        /// </summary>
        public override bool OnLoadData(SaveBuffer saveBuffer)
        {
            var result = base.OnLoadData(saveBuffer);
            
            if (PackingImageGameObject != null)
            {
                // After loading, every container registered before the load is cleared, so meshes
                // have to be added again through AddMesh.
                PackingImageGameObject.ClearObject();
            }

            return result;
        }

        /// <summary>
        /// セーブデータのキーリストを取得
        /// </summary>
        /// <returns></returns>
        public override List<string> GetSavePackKeys()
        {
            List<string> keys = base.GetSavePackKeys();
            return keys;
        }
    }
}

/*
 * Shows a region of a RenderTexture on a plane instead of VRAM content. The constructor creates a
 * base object and a render object, and SetTexture hands the render object one texture area cut
 * from the render texture. UpdateStatus applies the plane's position, rotation, scale and color to
 * the two objects with the same math as CsPlane. SetMask loads a mask texture by name into the
 * render object. The plane size is kept in plSize, saved as width and height, and set again after
 * load.
 */
#nullable enable
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// プレーンロジッククラス
    /// </summary>
    class CsRenderTexturePlane : CsPlaneBase
    {
        public PlaneRenderGameObject? PlaneRenderGameObject { get; protected set; }

        /// <summary>
        /// Starts at 1920 by 1080 and is replaced by SetTexture, SetSize or a load.
        /// </summary>
        Vector2Int plSize = new Vector2Int(1920, 1080); //プレーンの大きさ

        //コンストラクタ
        public CsRenderTexturePlane()
            : base()
        {
            // Overwrites the PlaneBase layer type set by the base constructor and creates this
            // plane's layer id.
            LayerType = LayerType.RenderTexturePlane;
            LayerId = new CsLayerId(this);

            Initialize();
        }

        //破棄
        public override void Dispose()
        {
            // Objects are destroyed only while isDispose is false; the base Dispose runs on every
            // call.
            if (isDispose == false)
            {
                DestroyObject();
            }

            base.Dispose();
        }

        //デストラクタ
        ~CsRenderTexturePlane()
        {
            Dispose();
        }

        //ゲームオブジェクト初期化
        protected virtual void Initialize()
        {
            // Creates only a base object and a render object; this plane has no VRAM or mask
            // object.
            BaseGameObject = new GameObject();
            PlaneBaseGameObject = BaseGameObject.AddComponent<PlaneBaseGameObject>();
            PlaneBaseGameObject.Initialize(this);

            var rObj = new GameObject();
            PlaneRenderGameObject = rObj.AddComponent<PlaneRenderGameObject>();
            PlaneRenderGameObject.Initialize(this);
        }

        //ゲームオブジェクト破棄
        protected virtual void DestroyObject()
        {
            if (BaseGameObject != null)
            {
                UnityEngine.Object.Destroy(BaseGameObject);
                BaseGameObject = null;
            }
        }

        //名前の更新
        protected override void UpdateObjectName(string name)
        {
            PlaneRenderGameObject?.SetName();

            PlaneBaseGameObject?.SetName();
        }

        //親が変更された時の処理
        protected override void OnChangeParent(CsLayerBase parentLayer)
        {
            base.OnChangeParent(parentLayer);

            PlaneBaseGameObject.SetHierarchy();
        }

        /// <summary>
        /// レンダーテクスチャをセット
        /// </summary>
        /// <param name="renderTexture">レンダーテクスチャ</param>
        /// <param name="size">サイズ</param>
        public void SetTexture(RenderTexture renderTexture, Vector2Int offset, Vector2Int size)
        {
            var tArea = new TextureArea(renderTexture);
            // The area is described by the texture's full width and height together with the
            // requested offset and size.
            tArea.SetArea(renderTexture.width, renderTexture.height, offset, size);

            // Existing textures are cleared first, so the render object holds only this one,
            // placed at the origin.
            PlaneRenderGameObject.ClearVramTexture();
            PlaneRenderGameObject.AddVramTexture(Vector2Int.zero, size, ref tArea);

            // plSize follows the requested region size, not the render texture's size.
            SetSize(size);
        }

        /// <summary>
        /// マスクを設定
        /// </summary>
        public override void SetMask(string maskName)
        {
            base.SetMask(maskName);

            // A null mask name passes null to the render object instead of loading a texture.
            Texture2D? texture = null;
            if (maskName != null)
            {
                // The mask is read by name from the PLANEMASK category.
                texture = SingletonClass<File.FileManager>.Instance.ReadTexture2D(
                    "PLANEMASK",
                    maskName,
                    true
                );
            }

            PlaneRenderGameObject.SetMaskTextrue(texture);
        }

        public void SetSize(Vector2Int size)
        {
            plSize = size;
        }

        //スプライトの画像設定
        public override void UpdateStatus()
        {
            var status = Status as Status.PlaneVisualStatus;

            // Unlike CsPlane, a display change triggers nothing here; only position and color are
            // applied.
            UpdatePosition2d(status);

            if (VisualStatusSet.GetUpdateColor(out var color))
            {
                PlaneRenderGameObject?.SetColor(color);
            }

            base.UpdateStatus();
        }

        //ステータスの座標更新
        private void UpdatePosition2d(Status.PlaneVisualStatus status)
        {
            var plTransform = PlaneBaseGameObject.transform;
            var renderTransform = PlaneRenderGameObject.transform;

            // Flipped position plus shift, then the optional half-screen correction and relative
            // status, then X, Y and back-axis Z rotations, as in CsPlane.UpdatePosition2d.
            var position = status.Position.FlipY() + status.Shift.FlipY();
            Vector3 rotate;
            Vector3 scale;

            if (enableCorrectPosition == true)
            {
                Vector3 canvasSize = (Vector3)SystemData.Instance.ScreenResolution / 2.0f;
                position -= canvasSize.FlipY();
            }

            rotate = status.Rotate;
            scale = status.Scale;

            if (LinkedRelativeStatus != null)
            {
                LinkedRelativeStatus.AddStatus(ref position, ref rotate, ref scale);
            }

            var quaternion = Quaternion.AngleAxis(rotate.x, Vector3.right);
            quaternion *= Quaternion.AngleAxis(rotate.y, Vector3.up);
            quaternion *= Quaternion.AngleAxis(rotate.z, Vector3.back);

            plTransform.localPosition = position;
            plTransform.localRotation = quaternion;
            plTransform.localScale = scale;
            renderTransform.localPosition = -(status.Anchor.FlipY());
        }

        #region セーブ、ロード、デバッグ

        const string strWidth = "width";
        const string strHeight = "height";

        /// <summary>
        /// データのセーブ
        /// </summary>
        /// <param name="saveBuffer">セーブバッファ</param>
        public override void OnSaveData(File.SaveBuffer saveBuffer)
        {
            base.OnSaveData(saveBuffer);

            // The size is saved as two separate ints under width and height.
            saveBuffer.SetInt(strWidth, plSize.x);
            saveBuffer.SetInt(strHeight, plSize.y);
        }

        /// <summary>
        /// データをロードを要求【読み込みは行われません】
        /// </summary>
        /// <param name="saveBuffer">セーブバッファ</param>
        public override bool OnLoadData(File.SaveBuffer saveBuffer)
        {
            var hasData = base.OnLoadData(saveBuffer);
            // Only read here; OnAfterLoad applies it again through SetSize.
            plSize.x = saveBuffer.GetInt(strWidth);
            plSize.y = saveBuffer.GetInt(strHeight);

            return hasData;
        }

        /// <summary>
        /// データをデバッグ出力の為に取得
        /// </summary>
        /// <param name="saveBuffer">セーブバッファ</param>
        /// <param name="text">デバッグテキスト</param>
        public override void OnDebugData(File.SaveBuffer saveBuffer, File.SaveDebugText text)
        {
            base.OnDebugData(saveBuffer, text);

            text.Add("[RenderTexturePlaneParam]");
            text.Add("width : " + saveBuffer.GetInt(strWidth));
            text.Add("height : " + saveBuffer.GetInt(strHeight));
        }

        public override List<string> GetSavePackKeys()
        {
            var list = base.GetSavePackKeys();
            list.AddRange(new[] {
                strWidth, strHeight
            });

            return list;
        }

        public override bool OnAfterLoad()
        {
            var result = base.OnAfterLoad();

            // The base call before this has already reapplied the blend mode; SetSize then stores
            // the loaded size.
            SetSize(plSize);

            return result;
        }
        #endregion
    }
}

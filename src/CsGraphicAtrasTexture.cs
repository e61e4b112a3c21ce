/*
 * Shows either an atlas image or a plain colour box through an AtxImageGameObject component, which
 * Initialize creates on a child GameObject. The loaders (both ReadFile overloads and
 * CreateColorBox) ask that component to build the picture. On success they copy its anchor and
 * cut-out rectangles into the visual status and push a tone-mixed colour. UpdateStatus repeats the
 * colour and visibility push. The fields imageMode, imageID, atxImage, boxSize and FileName record
 * what was last built. Saving and loading persist them, and OnAfterLoad uses them to rebuild the
 * colour box, reload the file or clear. Most members skip their work while the component is null,
 * which is the case before Initialize.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Develop;

namespace DalraDor
{
    /// <summary>
    /// アトラス画像の表示クラス.
    /// </summary>
    public class CsGraphicAtrasTexture : CsGraphic
    {
        /// <summary>
        /// アトラス画像の表示モード.
        /// </summary>
        public enum ImageMode
        {
            /// <summary>
            /// OnSaveData stores this enum cast to int, so member order is part of the saved data:
            /// Atx is 0 and ColorBox is 1.
            /// </summary>
            Atx,
            ColorBox,
        }

        // 画像モード.
        private ImageMode imageMode = ImageMode.Atx;
        // 表示するID.
        public int imageID { get; private set; }
        // カラーボックスの色.
        public Color32 boxColor;
        // カラーボックスのサイズ.
        public Vector2 boxSize = new Vector2();
        // セーブで使用する文字列.
        private const string strID = "id";
        /// <summary>
        /// The flip attribute is stored as an int under this key, with 0 written when there is
        /// none; these keys must also be returned by GetSavePackKeys.
        /// </summary>
        private const string strAttribute = "attribute";
        private const string strImageMode = "imageMode";
        private const string strBoxWidth = "boxWidth";
        private const string strBoxHeight = "boxHeight";
        // 所有している画像.
        private AtxImage atxImage;
        /// <summary>
        /// アトラス画像の取得.
        /// </summary>
        public AtxImageGameObject AtxImageGameObject { get; private set; }
        /// <summary>
        /// 画像情報の読み取り.
        /// </summary>
        public bool IsTextureReadable
        {
            // Reads false while the component does not exist yet.
            get => AtxImageGameObject?.IsTextureReadable ?? false;
            set
            {
                // A value set before Initialize is dropped rather than kept for later.
                if (AtxImageGameObject != null)
                {
                    AtxImageGameObject.IsTextureReadable = value;
                }
            }
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public CsGraphicAtrasTexture() : base()
        {
        }
        /// <summary>
        /// ファイナライザ.
        /// </summary>
        ~CsGraphicAtrasTexture()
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
            // GraphicBaseGameObject is read below as the parent of the new image object.
            base.Initialize();

            GraphicImageGameObject = new GameObject();
            // The component is kept in AtxImageGameObject, which nearly every other member checks
            // for null before use.
            AtxImageGameObject = GraphicImageGameObject.AddComponent<AtxImageGameObject>();
            // Passes this graphic to the component as its owner.
            AtxImageGameObject.Initialize(this);
            // Passing false keeps the new object's local position, rotation and scale instead of
            // preserving its world placement.
            AtxImageGameObject.transform.SetParent(GraphicBaseGameObject.transform, false);
        }
        /// <summary>
        /// ゲームオブジェクトを破棄.
        /// </summary>
        private void DestroyObject()
        {
        }
        /// <summary>
        /// レイヤー変更後の更新処理.
        /// </summary>
        protected override void OnChangeTargetLayer()
        {
            // レイヤー変更前の場合はnull.
            Shader shader = Shader.Find("Sprites/Default");
            // On each layer change, the component receives the built-in Sprites/Default shader,
            // which is found by name.
            AtxImageGameObject?.ChangeShader(shader);
        }
        /// <summary>
        /// プレーン変更後の更新処理.
        /// </summary>
        protected override void OnChangeTargetPlane()
        {
            // A plane change only reloads the component's materials; the shader and picture are
            // left alone.
            AtxImageGameObject?.ReloadMaterials();
        }
        /// <summary>
        /// ファイルをリロードする.
        /// </summary>
        public override void ReloadFile()
        {
            base.ReloadFile();
        }
        /// <summary>
        /// グラフィック情報の初期化.
        /// </summary>
        public override void ClearGraphic()
        {
            if (AtxImageGameObject != null)
            {
                // Empties the component first, then resets the state fields to the unloaded Atx
                // state.
                AtxImageGameObject.ClearObject();
            }

            FileName = "";
            // -1 marks that no atlas entry is selected; boxColor, boxSize and atxImage are not
            // reset here.
            imageID = -1;
            imageMode = ImageMode.Atx;

            base.ClearGraphic();
        }
        /// <summary>
        /// ファイルを読み込む.
        /// </summary>
        /// <param name="visualStatus"></param>
        public override void Invalidate(Status.CommonVisualStatus visualStatus)
        {
            // 新しい設定を元に更新する.
            if (AtxImageGameObject != null)
            {
                // The component is refreshed before the base invalidation runs.
                AtxImageGameObject.Invalidate();
            }
            base.Invalidate(visualStatus);
        }
        /// <summary>
        /// 状態の更新処理.
        /// </summary>
        public override void UpdateStatus()
        {
            // The base update runs first, so the colour, tone and display values read below are
            // the freshly updated ones.
            base.UpdateStatus();

            // 状態を更新する.
            if (AtxImageGameObject != null)
            {
                // 色情報の更新.
                Color32 gcol;
                base.GetUpdateColor(out gcol);
                Color mixtone;
                base.GetUpdateTone(out mixtone);
                Color mix;
                // Colour bytes are scaled by the float tone and brought into 0..1. For example,
                // gcol.r 255 with tone.r 0.5 gives 0.5. Alpha ignores the tone, so gcol.a 128
                // gives about 0.502. The same formula is repeated in both ReadFile overloads.
                mix.r = (gcol.r * mixtone.r) / 255.0f;
                mix.g = (gcol.g * mixtone.g) / 255.0f;
                mix.b = (gcol.b * mixtone.b) / 255.0f;
                mix.a = gcol.a / 255.0f;
                AtxImageGameObject.SetColor(mix);

                // 表示状態の更新.
                bool display;
                base.GetUpdateDisplay(out display);
                // Shows or hides the component according to the display flag resolved by the base
                // class.
                AtxImageGameObject.Enable(display);

                // 表示を更新.
                AtxImageGameObject.Invalidate();

                // 自プレーンに関わるものの無効化.
                Invalidate(oldVisualStatus);
                // Each of these calls passes through the Invalidate override above, which also
                // refreshes the component again.
                Invalidate(newVisualStatus);
            }
        }
        /// <summary>
        /// ファイルを読み込む.
        /// </summary>
        /// <param name="dif"></param>
        /// <returns></returns>
        public override bool ReadFile(string dif)
        {
            // Returns false before Initialize, leaving every field unchanged.
            if (AtxImageGameObject == null)
            {
                return false;
            }

            // A null name returns before imageMode is touched, unlike a failed load below.
            if (dif == null) return false;

            // ファイルを読み込む.
            Status.GraphicVisualStatusSet vss = VisualStatusSet as Status.GraphicVisualStatusSet;

            // アトラス画像を開く.
            bool retLoad = AtxImageGameObject.LoadImage(dif, vss.Attribute);
            // Anchor, rectangles, colour and file name are taken over only when the component
            // reports success.
            if (retLoad)
            {
                // アンカーをZだけ直接変更.
                Vector3 status_anchor = AtxImageGameObject.anchor;
                Vector3 updateAnchor;
                base.GetUpdateAnchor(out updateAnchor);
                // Only depth comes from the updated anchor; x and y come from the loaded image. An
                // image anchor of (16, 8, 0) with an update anchor z of 5 becomes (16, 8, 5).
                status_anchor.z = updateAnchor.z;
                base.SetStatusAnchor(status_anchor);

                // 切り出し情報をAtxImageGameObjectから取得し、自身に設定する.
                this.SetRectangles();

                // 色情報の更新.
                Color32 gcol;
                base.GetUpdateColor(out gcol);
                Color mixtone;
                base.GetUpdateTone(out mixtone);
                Color mix;
                mix.r = (gcol.r * mixtone.r) / 255.0f;
                mix.g = (gcol.g * mixtone.g) / 255.0f;
                mix.b = (gcol.b * mixtone.b) / 255.0f;
                mix.a = gcol.a / 255.0f;
                AtxImageGameObject.SetColor(mix);

                // ファイル名を設定する.
                this.FileName = dif;
                // A load from a path forgets any atlas object and id, so a later MakeClone reloads
                // through this path-based overload.
                this.imageID = -1;
                this.atxImage = null;
            }

            // Set even when the load failed, so a failed load still leaves the graphic in Atx
            // mode.
            this.imageMode = ImageMode.Atx;

            return retLoad;
        }
        /// <summary>
        /// ファイルを読み込む.
        /// </summary>
        /// <param name="atx"></param>
        /// <param name="filename"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ReadFile(AtxImage atx, string filename, int id)
        {
            // This overload loads entry id from an already open atlas object instead of a path.
            if (AtxImageGameObject == null)
            {
                return false;
            }

            // ファイルを読み込む.
            Status.GraphicVisualStatusSet vss = VisualStatusSet as Status.GraphicVisualStatusSet;

            // アトラス画像を開く.
            bool retLoad = AtxImageGameObject.LoadImage(atx, filename, id, vss.Attribute);
            if (retLoad)
            {
                // アンカーを直接変更.
                Vector3 status_anchor = AtxImageGameObject.anchor;
                // Here the whole anchor, depth included, comes from the loaded image, unlike the
                // path overload, which keeps z from the updated anchor.
                base.SetStatusAnchor(status_anchor);

                // 切り出し情報をAtxImageGameObjectから取得し、自身に設定する.
                this.SetRectangles();

                // 色情報の更新.
                Color32 gcol;
                base.GetUpdateColor(out gcol);
                Color mixtone;
                base.GetUpdateTone(out mixtone);
                Color mix;
                mix.r = (gcol.r * mixtone.r) / 255.0f;
                mix.g = (gcol.g * mixtone.g) / 255.0f;
                mix.b = (gcol.b * mixtone.b) / 255.0f;
                mix.a = gcol.a / 255.0f;
                AtxImageGameObject.SetColor(mix);
            }
            else
            {
                // エラー表示を追加する.
                DevelopManager.Instance.MessageBox("Error", "FileOpenError : " + filename);
            }

            // File name, id and atlas object are stored whether or not the load succeeded; the
            // non-null atxImage then steers MakeClone to this overload.
            this.FileName = filename;
            this.imageID = id;
            this.atxImage = atx;

            this.imageMode = ImageMode.Atx;

            return retLoad;
        }
        /// <summary>
        /// カラーボックスを生成.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public override bool CreateColorBox(Color32 color, Vector2 size)
        {
            // Returns false before Initialize, and in that case the mode and box values are not
            // stored.
            if (AtxImageGameObject == null)
            {
                return false;
            }

            // カラーボックスを生成.
            bool ret = AtxImageGameObject.CreateColorBox(color, size);
            // Anchor depth and rectangles are handled as in the path-based ReadFile, but no colour
            // is pushed here.
            if (ret)
            {
                // アンカーをZだけ直接変更.
                Vector3 status_anchor = AtxImageGameObject.anchor;
                Vector3 updateAnchor;
                base.GetUpdateAnchor(out updateAnchor);
                status_anchor.z = updateAnchor.z;
                base.SetStatusAnchor(status_anchor);

                // 切り出し情報をAtxImageGameObjectから取得し、自身に設定する.
                this.SetRectangles();

                // ファイル名を初期化.
                this.FileName = null;
                // Clearing the file name makes SetBlurLevel skip the blur change and makes
                // OnAfterLoad build the colour box again after a load.
                this.imageID = -1;
                // Dropping the atlas object also makes MakeClone take the path-based branch.
                this.atxImage = null;
            }

            // Mode, colour and size are recorded even when the component failed to build the box;
            // OnSaveData persists the mode and size.
            this.imageMode = ImageMode.ColorBox;
            this.boxColor = color;
            this.boxSize = size;

            return ret;
        }
        /// <summary>
        /// ステンシル番号を設定.
        /// </summary>
        /// <param name="stencil"></param>
        public void SetStencil(int stencil)
        {
            if (AtxImageGameObject != null)
            {
                // Passes the stencil number straight to the component and does nothing before
                // Initialize.
                AtxImageGameObject.SetStencil(stencil);
            }
        }
        /// <summary>
        /// プレーンのリンクを更新する.
        /// </summary>
        /// <param name="plane"></param>
        /// <returns></returns>
        public override bool SetLinkPlane(CsPlane plane)
        {
            // プレーンのリンクを設定.
            base.SetLinkPlane(plane);

            if (AtxImageGameObject != null)
            {
                // The base link is set first; the component is then moved to the same plane.
                AtxImageGameObject.ChangePlane(plane);
            }

            // Returns true in every case; the base call's result is not used.
            return true;
        }
        /// <summary>
        /// レイヤーのリンクを更新する.
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public override bool SetLinkLayer(CsLayer layer)
        {
            // Layer linking is left entirely to the base class.
            return base.SetLinkLayer(layer);
        }
        /// <summary>
        /// 切り出し座標のコピーを保持する.
        /// </summary>
        private void SetRectangles()
        {
            Status.GraphicVisualStatus vs = newVisualStatus as Status.GraphicVisualStatus;
            // Does nothing when the new visual status is not a graphic visual status.
            if (vs == null) return;

            // Copies the component's rectangles into a new list, so later changes on either side
            // do not reach the other.
            vs.RectangleList = new List<RectInt>(AtxImageGameObject.RectangleList);
        }
        /// <summary>
        /// カラーモードの設定.
        /// </summary>
        /// <param name="mode"></param>
        public override void SetColorMode(ColorMode mode)
        {
            // Colour mode is handled entirely by the base class.
            base.SetColorMode(mode);
        }
        /// <summary>
        /// ブラーレベルの設定.
        /// </summary>
        /// <param name="level"></param>
        public override void SetBlurLevel(float level)
        {
            // The base level is recorded on every call, whatever the current mode.
            base.SetBlurLevel(level);

            // 画像ファイルが設定されている場合のみ実行.
            if (!string.IsNullOrEmpty(this.FileName) && AtxImageGameObject != null)
            {
                AtxImageGameObject.ChangeBlur();
            }
        }
        /// <summary>
        /// 境界ボックスを取得.
        /// </summary>
        /// <returns></returns>
        public override Rect GetBoundingBox()
        {
            // Gives Rect.zero while the component is missing.
            Rect box = Rect.zero;
            if (AtxImageGameObject != null)
            {
                box = AtxImageGameObject.boundingBox;
            }
            return box;
        }
        /// <summary>
        /// 画像の属性情報を取得.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override AttributeInfo GetAttribute(int id)
        {
            AttributeInfo attrbiute = null;
            if (AtxImageGameObject != null)
            {
                // The component's layout attributes are searched in order, and the first entry
                // whose id matches wins.
                List<LayoutInfo.AttributeInfo> attrs = AtxImageGameObject.Attribute;
                if (attrs != null)
                {
                    foreach (LayoutInfo.AttributeInfo attr in attrs)
                    {
                        if (attr.id == id)
                        {
                            // The fields are copied into a new AttributeInfo, so callers cannot
                            // change the component's list through the result.
                            attrbiute = new AttributeInfo();
                            attrbiute.x = attr.x;
                            attrbiute.y = attr.y;
                            attrbiute.width = attr.width;
                            attrbiute.height = attr.height;
                            attrbiute.color = attr.color;
                            break;
                        }
                    }
                }
            }

            // Null when the component, its attribute list or a matching id is missing.
            return attrbiute;
        }
        /// <summary>
        /// 画像のアンカーを取得.
        /// </summary>
        /// <returns></returns>
        public Vector2 GetImageAnchor()
        {
            // Gives Vector2.zero before Initialize.
            Vector2 imageAnchor = Vector2.zero;
            if (AtxImageGameObject != null)
            {
                imageAnchor = AtxImageGameObject.imageAnchor;
            }
            return imageAnchor;
        }
        /// <summary>
        /// 描画順を設定.
        /// </summary>
        /// <param name="order"></param>
        public override void SetRenderingOrder(int order)
        {
            // The base class keeps the order, and the component receives the same value.
            base.SetRenderingOrder(order);
            if (this.AtxImageGameObject != null)
            {
                this.AtxImageGameObject.SetRenderingOrder(order);
            }
        }
        /// <summary>
        /// 一時的に描画順を設定.
        /// </summary>
        /// <param name="order"></param>
        public override void SetTemporarilyRenderingOrder(int order)
        {
            // The temporary order goes to the component through the same call as the permanent
            // one, so it cannot tell the two apart.
            base.SetTemporarilyRenderingOrder(order);
            if (this.AtxImageGameObject != null)
            {
                this.AtxImageGameObject.SetRenderingOrder(order);
            }
        }
        /// <summary>
        /// テクスチャにシェーダーを設定する.
        /// </summary>
        /// <param name="shadername"></param>
        public void ChangeShader(string shadername)
        {
            if (this.AtxImageGameObject != null)
            {
                // Each call loads the named shader from Resources under Materials/Shader and
                // instantiates a fresh copy for the component.
                Shader shader = UnityEngine.Object.Instantiate(
                    Resources.Load("Materials/Shader/" + shadername) as Shader);
                this.AtxImageGameObject.ChangeShader(shader);
            }
        }
        /// <summary>
        /// テクスチャにマテリアルを設定する.
        /// </summary>
        /// <param name="material"></param>
        public void SetCustomMaterial(string material)
        {
            if (this.AtxImageGameObject != null)
            {
                // Each call instantiates a fresh copy of the material loaded from Resources under
                // Materials.
                Material mat = UnityEngine.Object.Instantiate(
                    Resources.Load("Materials/" + material) as Material);
                this.AtxImageGameObject.ChangeMaterial(mat);
            }
        }
        /// <summary>
        /// ステンシルの使用を有効化する.
        /// </summary>
        /// <param name="enable"></param>
        public void EnableStencil(bool enable)
        {
            if (this.AtxImageGameObject != null)
            {
                // Passes the enable flag straight to the component.
                this.AtxImageGameObject.EnableStencil(enable);
            }
        }
        /// <summary>
        /// オブジェクトのコピーを作成.
        /// </summary>
        /// <returns></returns>
        public override CsGraphic MakeClone()
        {
            // The base class makes the copy; the reload below runs only when that copy is of this
            // type.
            CsGraphic clone = base.MakeClone();
            if (clone is CsGraphicAtrasTexture)
            {
                // デバッグモードではアトラステクスチャそのものを複製する方法を取る.
                if (this.atxImage != null)
                {
                    // A remembered atlas object, which only the id-based ReadFile sets, selects
                    // that overload with the stored file name and id.
                    ReadFile(this.atxImage, this.FileName, imageID);
                    return clone;
                }

                // 実機ならオブジェクトを読み込む.
                ReadFile(this.FileName);
            }

            // The clone is returned whatever the reload reports.
            return clone;
        }
        /// <summary>
        /// 書き込み色の設定.
        /// </summary>
        /// <param name="tone"></param>
        public void SetPreTone(Color tone)
        {
        }
        /// <summary>
        /// 指定されたピクセルの情報を取得.
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="color"></param>
        /// <param name="limitAlpha"></param>
        /// <returns></returns>
        public bool TryGetPixel(Vector2 pos, out Color32 color, byte limitAlpha = 128)
        {
            if (this.AtxImageGameObject != null)
            {
                // limitAlpha, 128 by default, is handed unchanged to the component.
                return this.AtxImageGameObject.TryGetPixel(pos, out color, limitAlpha);
            }

            // Without a component, color is the all-zero default and the result is false.
            color = new Color32();
            return false;
        }
        /// <summary>
        /// 指定されたピクセルの情報を取得(オフセットあり).
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="color"></param>
        /// <param name="limitAlpha"></param>
        /// <returns></returns>
        public bool TryGetPixelByOffset(Vector2 pos, out Color32 color, byte limitAlpha = 128)
        {
            if (this.AtxImageGameObject != null)
            {
                // The same as TryGetPixel, but it calls the component's offset-based lookup.
                return this.AtxImageGameObject.TryGetPixelByOffset(pos, out color, limitAlpha);
            }

            color = new Color32();
            return false;
        }

        /// <summary>
        /// 状態を無視して一時的に非表示にする.
        /// </summary>
        /// <param name="hide"></param>
        public override void TemporaryHide(bool hide)
        {
            base.TemporaryHide(hide);
            // Hiding disables the component and showing enables it, without looking at the display
            // flag that UpdateStatus uses.
            AtxImageGameObject.Enable(!hide);
        }

        /// <summary>
        /// 保存処理.
        /// </summary>
        /// <param name="saveBuffer"></param>
        public override void OnSaveData(File.SaveBuffer saveBuffer)
        {
            // The base data is written first, and the keys below are added to the same buffer.
            base.OnSaveData(saveBuffer);

            Status.GraphicVisualStatusSet gvs = VisualStatusSet as Status.GraphicVisualStatusSet;
            var fa = gvs.Attribute;

            // 追加情報を保存.
            saveBuffer.SetInt(strID, imageID);
            // A missing attribute is stored as 0, which OnLoadData reads as no attribute to
            // create.
            if (fa != null)
            {
                saveBuffer.SetInt(strAttribute, fa.Export());
            }
            else
            {
                saveBuffer.SetInt(strAttribute, 0);
            }
            // カラーボックスの情報を保存.
            saveBuffer.SetInt(strImageMode, (int)imageMode);
            saveBuffer.SetFloat(strBoxWidth, boxSize.x);
            saveBuffer.SetFloat(strBoxHeight, boxSize.y);
        }
        /// <summary>
        /// 読み込み処理.
        /// </summary>
        /// <param name="saveBuffer"></param>
        public override bool OnLoadData(File.SaveBuffer saveBuffer)
        {
            // The base data is loaded first, then the keys written by OnSaveData are read back.
            bool ret = base.OnLoadData(saveBuffer);

            imageID = saveBuffer.GetInt(strID);
            int attribute;
            // TryGetInt leaves the attribute untouched when the buffer has no attribute key.
            if (saveBuffer.TryGetInt(strAttribute, out attribute))
            {
                Status.GraphicVisualStatusSet gvs = VisualStatusSet as Status.GraphicVisualStatusSet;
                // A non-zero value creates a flip attribute when none exists; 0 is still imported
                // into an existing attribute.
                if (attribute != 0 && gvs.Attribute == null)
                {
                    gvs.Attribute = new ImageFlipAttribute();
                }

                if (gvs.Attribute != null)
                {
                    gvs.Attribute.Import(attribute);
                }
            }
            // The stored int is cast back without a range check, so 0 gives Atx and 1 gives
            // ColorBox.
            imageMode = (ImageMode)saveBuffer.GetInt(strImageMode);
            boxSize = new Vector2(saveBuffer.GetFloat(strBoxWidth), saveBuffer.GetFloat(strBoxHeight));
            if (imageMode == ImageMode.ColorBox)
            {
                // With no file name the load above cleared the picture: a colour box takes its
                // saved status and motions again.
                LoadMotion(saveBuffer);
                // Re-reads the status block saved under the base class's status key into
                // VisualStatusSet; nothing happens when FromByteArray returns null.
                File.SaveBuffer.FromByteArray(saveBuffer[strStatus])?.OnLoadDataProcess(VisualStatusSet);
            }

            return ret;
        }
        /// <summary>
        /// 読み込み用のキーを取得.
        /// </summary>
        /// <returns></returns>
        public override List<string> GetSavePackKeys()
        {
            // These keys are appended to the base keys and must match the strings used in
            // OnSaveData.
            List<string> keys = base.GetSavePackKeys();

            keys.Add(strID);
            keys.Add(strAttribute);
            keys.Add(strImageMode);
            keys.Add(strBoxWidth);
            keys.Add(strBoxHeight);

            return keys;
        }
        /// <summary>
        /// 読み込み完了後　追加処理.
        /// </summary>
        /// <returns></returns>
        public override bool OnAfterLoad()
        {
            // The base post-load step runs first; the branch below is then chosen by the loaded
            // FileName and imageMode.
            bool ret = base.OnAfterLoad();
            // ロードされたファイル名が存在しない場合はクリア処理. A colour box is made again.
            if (string.IsNullOrEmpty(this.FileName))
            {
                // No file name plus ColorBox mode rebuilds the box from the loaded status colour
                // and saved size. No file name in Atx mode clears the graphic.
                if (imageMode == ImageMode.ColorBox)
                {
                    SetStatusColorBox(newVisualStatus.Color, boxSize);
                    UpdateStatus();
                    return ret;
                }
                ClearGraphic();
                return ret;
            }

            Status.GraphicVisualStatusSet gvss = VisualStatusSet as Status.GraphicVisualStatusSet;
            // A saved file name is reapplied through the status, together with the loaded flip
            // attribute, and UpdateStatus then refreshes the display.
            SetStatusFileName(this.FileName, gvss.Attribute);
            UpdateStatus();

            return ret;
        }
    }
}

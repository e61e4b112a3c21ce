/*
 * Drives a plane layer that shows content drawn into a linked CsVram. The constructor builds four
 * Unity objects: base, render, VRAM and VRAM mask. On each update, UpdateStatus turns the plane's
 * visual status into transforms, color and VRAM invalidation. SetVram and SetVramPosition bind the
 * plane to a rectangle of that VRAM, held in VramRect, and every invalidation covers that
 * rectangle's full size from the origin. Raster settings live in rasterParam so they can be saved.
 * OnLoadData only reads saved values, and OnAfterLoad then pushes raster state to the render
 * object and, when a rectangle was read, re-binds the VRAM position.
 */
#nullable enable
using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// プレーンロジッククラス
    /// </summary>
    public class CsPlane : CsPlaneBase
    {
        /// <summary>
        /// Set by ChangeLinkGraphic and cleared by SortOrder, which only re-sorts child graphics
        /// while this is true.
        /// </summary>
        bool sortOrder = false;
        /// <summary>
        /// True only when OnLoadData found a saved VRAM rectangle; OnAfterLoad uses it to decide
        /// whether to re-bind the VRAM position.
        /// </summary>
        bool readVram = false;

        public PlaneRenderGameObject? PlaneRenderGameObject { get; protected set; }
        public PlaneVramGameObject? PlaneVramGameObject { get; protected set; }
        public PlaneVramMaskGameObject? PlaneVramMaskGameObject { get; protected set; }
        /// <summary>
        /// VRAM this plane draws from; it is null until SetVram, and every VRAM call below is
        /// skipped while it is null.
        /// </summary>
        public CsVram? linkVram { get; protected set; }
        /// <summary>
        /// Area of linkVram that this plane occupies, as a position in VRAM plus a size;
        /// invalidation uses only its width and height.
        /// </summary>
        public RectInt VramRect { get; protected set; }

        /// <summary>
        /// Raster settings are kept here as well as on the render object so that they can be
        /// written and read by save and load.
        /// </summary>
        private RasterParam rasterParam = new RasterParam();

        //コンストラクタ
        public CsPlane()
            : base()
        {
            // LayerType overwrites the PlaneBase value set by the base constructor, and a layer id
            // is created for this plane.
            LayerType = LayerType.Plane;
            LayerId = new CsLayerId(this);

            // Initialize is virtual, so a subclass override runs here before the subclass
            // constructor body does.
            Initialize();
        }

        //破棄
        public override void Dispose()
        {
            // Game objects are destroyed only while isDispose is false; the base Dispose still
            // runs on every call.
            if (isDispose == false)
            {
                DestroyObject();
            }

            base.Dispose();
        }

        //デストラクタ
        ~CsPlane()
        {
            // The finalizer goes through Dispose so the same guard applies.
            Dispose();
        }

        //名前の更新
        protected override void UpdateObjectName(string name)
        {
            // Every owned object refreshes its own name; the name argument is not passed on.
            PlaneRenderGameObject?.SetName();

            PlaneBaseGameObject?.SetName();
            PlaneVramGameObject?.SetName();
            PlaneVramMaskGameObject?.SetName();
        }

        //ゲームオブジェクト初期化
        protected virtual void Initialize()
        {
            // BaseGameObject hosts the PlaneBaseGameObject component that UpdatePosition2d moves;
            // the other three components each get their own GameObject, and every component is
            // handed this plane in Initialize.
            BaseGameObject = new GameObject();
            PlaneBaseGameObject = BaseGameObject.AddComponent<PlaneBaseGameObject>();
            PlaneBaseGameObject.Initialize(this);

            var rObj = new GameObject();
            PlaneRenderGameObject = rObj.AddComponent<PlaneRenderGameObject>();
            PlaneRenderGameObject.Initialize(this);

            var vObj = new GameObject();
            PlaneVramGameObject = vObj.AddComponent<PlaneVramGameObject>();
            PlaneVramGameObject.Initialize(this);

            var maskObj = new GameObject();
            PlaneVramMaskGameObject = maskObj.AddComponent<PlaneVramMaskGameObject>();
            PlaneVramMaskGameObject.Initialize(this);
        }

        //ゲームオブジェクト破棄
        protected virtual void DestroyObject()
        {
            // Each component is disposed and its reference nulled, so a second call skips it; of
            // the GameObjects, only the VRAM object's and BaseGameObject are destroyed here.
            if (PlaneRenderGameObject != null)
            {
                PlaneRenderGameObject.Dispose();
                PlaneRenderGameObject = null!;
            }

            if (PlaneBaseGameObject != null)
            {
                PlaneBaseGameObject.Dispose();
                PlaneBaseGameObject = null!;
            }

            if (PlaneVramMaskGameObject != null)
            {
                PlaneVramMaskGameObject.Dispose();
                PlaneVramMaskGameObject = null!;
            }

            if (PlaneVramGameObject != null)
            {
                PlaneVramGameObject.Dispose();
                UnityEngine.Object.Destroy(PlaneVramGameObject.gameObject);
                PlaneVramGameObject = null!;
            }

            if (BaseGameObject != null)
            {
                UnityEngine.Object.Destroy(BaseGameObject);
                BaseGameObject = null;
            }
        }

        //親が変更された時の処理
        protected override void OnChangeParent(CsLayerBase parentLayer)
        {
            base.OnChangeParent(parentLayer);

            // Re-parents the Unity object after the logical parent changes; this relies on
            // Initialize having created PlaneBaseGameObject.
            PlaneBaseGameObject.SetHierarchy();
        }

        //モーションをセット
        public override bool SetMotion(string[] param)
        {
            return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
        }

        //スプライトの画像設定
        public override void UpdateStatus()
        {
            // Status is cast to the plane status type, and UpdatePosition2d uses the result
            // without a null check.
            var status = Status as Status.PlaneVisualStatus;

            UpdatePosition2d(status);

            if (VisualStatusSet.GetUpdateColor(out var color))
            {
                PlaneRenderGameObject?.SetColor(color);
            }

            // A display change redraws the whole plane area in the VRAM; the display value itself
            // is not read here.
            if (VisualStatusSet.GetUpdateDisplay(out var display))
            {
                Invalidate();
            }

            base.UpdateStatus();
        }

        public void UpdateLinkGraphic()
        {
            // Only direct children that are CsGraphic are invalidated; other layer types are
            // skipped.
            foreach (var layer in InnerLayers)
            {
                if (layer is CsGraphic graphic)
                {
                    graphic.Invalidate();
                }
            }
        }

        //ステータスの座標更新
        private void UpdatePosition2d(Status.PlaneVisualStatus status)
        {
            var plTransform = PlaneBaseGameObject.transform;
            var renderTransform = PlaneRenderGameObject.transform;

            // Position and shift are each passed through FlipY and added; with
            // enableCorrectPosition, half of ScreenResolution is then subtracted, so at 1920 by
            // 1080 the FlipY of (960, 540) is removed, shifting the origin by half the screen.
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

            // A linked relative status adds its own offset, rotation and scale onto these values
            // before they are written to the transform.
            if (LinkedRelativeStatus != null)
            {
                LinkedRelativeStatus.AddStatus(ref position, ref rotate, ref scale);
            }

            // The rotation is built as X about right, then Y about up, then Z about back; using
            // back rather than forward reverses the sense of the z angle.
            var quaternion = Quaternion.AngleAxis(rotate.x, Vector3.right);
            quaternion *= Quaternion.AngleAxis(rotate.y, Vector3.up);
            quaternion *= Quaternion.AngleAxis(rotate.z, Vector3.back);

            //転送
            plTransform.localPosition = position;
            plTransform.localRotation = quaternion;
            plTransform.localScale = scale;
            // The render object is moved opposite to the flipped anchor, while the anchor has no
            // effect on the base transform.
            renderTransform.localPosition = -(status.Anchor.FlipY());
        }

        //ステータスの座標更新(3D)
        private void UpdatePosition3d(Status.PlaneVisualStatus status)
        {
        }

        //VRAMのテクスチャをセット
        public void SetVram(CsVram vram)
        {
            // SetBlendMode is applied again so the newly linked VRAM gets the background color
            // that matches the current blend mode.
            linkVram = vram;
            SetBlendMode(blendMode);
        }

        public void SetVram(CsVram vram, Vector2Int vramPosition, Vector2Int size)
        {
            // Order matters: linkVram must be set before SetVramPosition registers the plane with
            // it and invalidates.
            SetVram(vram);
            SetVramPosition(vramPosition, size);
            PlaneVramGameObject.SetHierarchy(vram);
        }

        public virtual void SetVramPosition(Vector2Int vramPosition, Vector2Int size)
        {
            // The VRAM object is moved to the Y-flipped position, then the VRAM is told which area
            // belongs to this plane, and the mask is resized to the same size.
            PlaneVramGameObject.transform.ChangeLocalPositionWithChildren((Vector2)vramPosition.FlipY());
            linkVram?.SetPlane(this, vramPosition, size);

            PlaneVramMaskGameObject.SetSize(size);

            Invalidate();

            // VramRect is updated before the second Invalidate, so that call covers the new size;
            // for size (640, 480) it marks RectInt(0, 0, 640, 480).
            VramRect = new RectInt(vramPosition, size);
            Invalidate();
        }

        public void Invalidate()
        {
            // The rectangle is relative to the plane, from (0, 0) to VramRect's size, not at
            // VramRect's position in VRAM.
            RectInt[] rect = new[] {
                new RectInt(0, 0, VramRect.width, VramRect.height)
            };
            linkVram?.InvallidateVramRect(this, rect);
        }

        public void InvalidateVramRect(Vector3 graphicPos, System.Collections.Generic.IList<RectInt> srcRects)
        {
            // The caller's list is overwritten with the full plane rectangle; graphicPos and the
            // list's previous contents are not used.
            srcRects.Clear();
            srcRects.Add(new RectInt(0, 0, VramRect.width, VramRect.height));

            linkVram?.InvallidateVramRect(this, srcRects);
        }

        public void ChangeLinkGraphic()
        {
            // Only flags the change; the re-sort happens later in SortOrder.
            sortOrder = true;
        }

        /// <summary>
        /// プレーンのクリア
        /// </summary>
        public override void ClearPlane()
        {
            base.ClearPlane();

            // Besides clearing motion and status, raster is switched off in both the saved
            // parameters and the render object.
            rasterParam.enable = false;
            PlaneRenderGameObject?.Raster(false);
        }

        //グラフィックの並び順を設定する
        private void SortOrder()
        {
            // Skips sorting unless ChangeLinkGraphic has been called since the last sort.
            if (sortOrder == false)
            {
                return;
            }

            if (InnerLayers.Count > 0)
            {
                // InnerLayers is copied to an array so that sorting does not reorder the
                // collection itself.
                var layerList = new CsLayerBase?[InnerLayers.Count];
                InnerLayers.CopyTo(layerList);

                var comparer = new CompareOrder();
                System.Array.Sort(layerList, comparer);

                // Only graphics receive sibling indices, counted from 0 in sorted order; layers of
                // other types sort to the front and receive none.
                int order = 0;
                foreach (var layer in layerList)
                {
                    if (layer is CsGraphic sprite)
                    {
                        sprite.ChangeGameObjectSibling(order);
                        ++order;
                    }
                }
            }

            sortOrder = false;
        }

        public override void TemporaryHide(bool hide)
        {
            base.TemporaryHide(hide);

            // Redraws the full plane area after the visibility change.
            Invalidate();
        }

        /// <summary>
        /// ブレンドモードを設定
        /// </summary>
        /// <param name="mode">ブレンドモード</param>
        public override void SetBlendMode(BlendMode mode)
        {
            // Records the mode in the base class before it is applied to the render object.
            base.SetBlendMode(mode);

            if (PlaneRenderGameObject != null)
            {
                PlaneRenderGameObject.SetBlendMode(mode);
            }

            if (linkVram != null)
            {
                // The VRAM background becomes white with zero alpha for Multiple and Inversion,
                // and transparent black for every other mode, including values not listed.
                switch (mode)
                {
                    case BlendMode.Normal:
                        linkVram.SetBackgroundColor(new Color32(0, 0, 0, 0));
                        break;
                    case BlendMode.Add1:
                        linkVram.SetBackgroundColor(new Color32(0, 0, 0, 0));
                        break;
                    case BlendMode.Add2:
                        linkVram.SetBackgroundColor(new Color32(0, 0, 0, 0));
                        break;
                    case BlendMode.Multiple:
                        linkVram.SetBackgroundColor(new Color32(255, 255, 255, 0));
                        break;
                    case BlendMode.Inversion:
                        linkVram.SetBackgroundColor(new Color32(255, 255, 255, 0));
                        break;
                    case BlendMode.Double:
                        linkVram.SetBackgroundColor(new Color32(0, 0, 0, 0));
                        break;
                    default:
                        linkVram.SetBackgroundColor(new Color32(0, 0, 0, 0));
                        break;
                }
            }
        }

        public void EnableSortingOrder(bool enable)
        {
            if (PlaneVramGameObject != null)
            {
                // Does nothing once the VRAM object has been destroyed.
                PlaneVramGameObject.EnableSortingOrder(enable);
            }
        }

        public void Raster(bool enable, bool horizontal = false, float raster = 0.0f, float cycle = 0.0f, float speed = 0.0f)
        {
            // Every parameter is stored before forwarding, so OnSaveData writes what was last
            // applied.
            rasterParam.enable = enable;
            rasterParam.horizontal = horizontal;
            rasterParam.raster = raster;
            rasterParam.cycle = cycle;
            rasterParam.speed = speed;

            if (PlaneRenderGameObject != null)
            {
                PlaneRenderGameObject.Raster(enable, horizontal, raster, cycle, speed);
            }
        }
        public void RasterFade(float time, float raster, float cycle, float speed)
        {
            // Only raster, cycle and speed are stored; enable and horizontal keep their earlier
            // values, and the fade time is forwarded but not saved.
            rasterParam.raster = raster;
            rasterParam.cycle = cycle;
            rasterParam.speed = speed;

            if (PlaneRenderGameObject != null)
            {
                PlaneRenderGameObject.RasterFade(time, raster, cycle, speed);
            }
        }

        #region セーブ、ロード、デバッグ

        /// <summary>
        /// Save keys; each one written by OnSaveData is also listed in GetSavePackKeys.
        /// </summary>
        const string strRasterEnable = "rasterEnable";
        const string strRasterHorizontal = "rasterHorizontal";
        const string strRasterRaster = "rasterRaster";
        const string strRasterCycle = "rasterCycle";
        const string strRasterSpeed = "rasterSpeed";
        const string strVramRect = "vramRect";

        /// <summary>
        /// データのセーブ
        /// </summary>
        /// <param name="saveBuffer">セーブバッファ</param>
        public override void OnSaveData(File.SaveBuffer saveBuffer)
        {
            base.OnSaveData(saveBuffer);

            saveBuffer.SetBool(strRasterEnable, rasterParam.enable);
            saveBuffer.SetBool(strRasterHorizontal, rasterParam.horizontal);
            saveBuffer.SetFloat(strRasterRaster, rasterParam.raster);
            saveBuffer.SetFloat(strRasterCycle, rasterParam.cycle);
            saveBuffer.SetFloat(strRasterSpeed, rasterParam.speed);

            // Stored as four ints in the order x, y, width, height, which matches the RectInt
            // constructor used in OnLoadData.
            saveBuffer.SetIntArray(strVramRect, new[] {
                VramRect.xMin, VramRect.yMin, VramRect.width, VramRect.height
            });
        }

        /// <summary>
        /// データをロードを要求【読み込みは行われません】
        /// </summary>
        /// <param name="saveBuffer">セーブバッファ</param>
        public override bool OnLoadData(File.SaveBuffer saveBuffer)
        {
            var hasData = base.OnLoadData(saveBuffer);

            // Values are only read into fields here; they reach the render object and the VRAM in
            // OnAfterLoad.
            rasterParam.enable = saveBuffer.GetBool(strRasterEnable);
            rasterParam.horizontal = saveBuffer.GetBool(strRasterHorizontal);
            rasterParam.raster = saveBuffer.GetFloat(strRasterRaster);
            rasterParam.cycle = saveBuffer.GetFloat(strRasterCycle);
            rasterParam.speed = saveBuffer.GetFloat(strRasterSpeed);

            // readVram is reset first, so a load without the key, or with fewer than four entries,
            // leaves VramRect unchanged and skips the re-bind.
            readVram = false;
            var vramArr = saveBuffer.GetIntArray(strVramRect);
            if (vramArr != null && vramArr.Length >= 4)
            {
                VramRect = new RectInt(vramArr[0], vramArr[1], vramArr[2], vramArr[3]);
                readVram = true;
            }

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

            // Values are printed from the buffer, not from the current fields.
            text.Add("[RasterParam]");
            text.Add("rasterEnable : " + saveBuffer.GetBool(strRasterEnable));
            text.Add("rasterHorizontal : " + saveBuffer.GetBool(strRasterHorizontal));
            text.Add("rasterRaster : " + saveBuffer.GetFloat(strRasterRaster));
            text.Add("rasterCycle : " + saveBuffer.GetFloat(strRasterCycle));
            text.Add("rasterSpeed : " + saveBuffer.GetFloat(strRasterSpeed));
        }

        public override System.Collections.Generic.List<string> GetSavePackKeys()
        {
            var list = base.GetSavePackKeys();
            // Adds the six keys written by OnSaveData on top of the base keys.
            list.AddRange(new[] {
                strRasterEnable, strRasterHorizontal,
                strRasterRaster, strRasterCycle, strRasterSpeed,
                strVramRect
            });

            return list;
        }

        public override bool OnAfterLoad()
        {
            // The base OnAfterLoad calls SetBlendMode, which reaches this class's override and so
            // updates the render object and the VRAM background.
            var result = base.OnAfterLoad();

            if (PlaneRenderGameObject != null)
            {
                PlaneRenderGameObject?.Raster(rasterParam.enable,
                                              rasterParam.horizontal,
                                              rasterParam.raster,
                                              rasterParam.cycle,
                                              rasterParam.speed);
            }

            if (readVram == true)
            {
                // SetVramPosition moves the VRAM and mask objects and invalidates the area; its
                // VRAM calls are skipped while linkVram is still null.
                SetVramPosition(VramRect.position, VramRect.size);
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Plain holder for the five raster values; raster starts disabled.
        /// </summary>
        class RasterParam
        {
            public bool enable;
            public bool horizontal;
            public float raster;
            public float cycle;
            public float speed;

            public RasterParam()
            {
                enable = false;
            }
        }

        //グラフィック並び順の比較
        class CompareOrder : System.Collections.IComparer
        {
            /// <summary>
            /// Null entries and entries that are not CsGraphic compare as smaller and sort to the
            /// front; graphics sort by ascending orderPriority, so priorities 3 and 1 give 2, and
            /// the priority-1 graphic comes first.
            /// </summary>
            public int Compare(object a, object b)
            {
                var graphicA = a as CsGraphic;
                var graphicB = b as CsGraphic;

                if (graphicA == null && graphicB == null)
                {
                    return 0;
                }
                else if (graphicA == null)
                {
                    return -1;
                }
                else if (graphicB == null)
                {
                    return 1;
                }

                return graphicA.orderPriority - graphicB.orderPriority;
            }
        }
    }
}

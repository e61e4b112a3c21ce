/*
 * Manages one displayable graphic layer: it stages an image file or a solid colour box through
 * flags on a GraphicVisualStatusSet, and it parents itself either to a plane or to a layer of a 2D
 * or 3D layer set. On each UpdateStatus, UpdateImage first runs any pending load or box creation.
 * The position update for 2D or 3D then writes position, shift, anchor and scale into the
 * transforms of the root GameObject and the image GameObject. Every change of image or placement
 * reports the old and new display rectangles to the parent CsPlane as dirty VRAM areas. Saving
 * stores the file name, the link plane key and the render settings. OnLoadData only records the
 * plane key, and OnAfterLoad relinks to it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using DalraDor.Status;
using DalraDor.File;
using DalraDor.Motion;
using DalraDor.Rendering;

namespace DalraDor
{
    /// <summary>
    /// グラフィック
    /// </summary>
    public class CsGraphic : CsLayerBase, IKeyName
    {
        /// <summary>
        /// Plane key that ResetLinkPlane returns to; while it is null, SetLinkPlane(string) refuses
        /// and the graphic stays where it is.
        /// </summary>
        protected string defaultLinkPlane;
        /// <summary>
        /// Plane this graphic is parented to, set only by LinkPlane; a non-null value tells
        /// UnlinkPlane that the area on the old plane must be invalidated.
        /// </summary>
        private CsPlaneBase linkPlane = null;
        /// <summary>
        /// Key of the linked plane, also restored from save data so that OnAfterLoad can relink;
        /// UnlinkPlane sets it to an empty string, not null.
        /// </summary>
        private string linkPlaneName = null;
        /// <summary>
        /// Key staged by PresetLinkPlane and consumed once by the parameterless SetLinkPlane.
        /// </summary>
        private string preLinkPlaneKey = null;
        /// <summary>
        /// Chooses UpdatePosition3D over UpdatePosition2D in UpdateStatus.
        /// </summary>
        public bool IsTarget3D { get; private set; } = false;
        /// <summary>
        /// True while parented to a plane through LinkPlane, false after SetLinkLayer; ClearGraphic
        /// and ClearStatus branch on it.
        /// </summary>
        public bool IsTargetPlane { get; private set; } = true;

        protected float blurLevel = 1.00f;

        protected ColorMode colorMode = ColorMode.Normal;

        public GraphicBaseGameObject GraphicBaseGameObject { get; private set; } = null;

        /// <summary>
        /// Child object of the root; its local position is the negated anchor, so the anchor point
        /// lands on the root's origin.
        /// </summary>
        public GameObject GraphicImageGameObject { get; protected set; } = null;
        /// <summary>
        /// Persistent render order; ResetRenderingOrder reapplies it after temporary Z-based
        /// orders.
        /// </summary>
        public int orderPriority { get; protected set; } = 0;

        
        public int referenceId { get; set; } = -1;



        private Dictionary<int, AttributeInfo> Attribute;

        /// <summary>
        /// While true, UpdateImage returns true without touching the load/create flags, so a
        /// pending image waits but position updates still run.
        /// </summary>
        public bool stayUpdate;

        /// <summary>
        /// Save buffer keys; GetSavePackKeys lists the same six, so add any new key in both places.
        /// </summary>
        private const string strFilename = "filename";
        private const string strLinkPlane = "linkPlane";
        private const string strOrderPriority = "priority";
        private const string strColorMode = "colorMode";
        private const string strBlurLevel = "blurLevel";
        private const string strReferenceID = "referenceID";


        /// <summary>
        /// Reads and writes go through the status set; if it is not a GraphicVisualStatusSet the
        /// getter yields null and the setter does nothing.
        /// </summary>
        public string FileName { get
            {
                string ret = null;
                var value = this.VisualStatusSet as GraphicVisualStatusSet;
                if (value != null)
                    ret = value.FileName;
                return ret;
            }
            protected set 
            { 
                var ss = this.VisualStatusSet as GraphicVisualStatusSet;
                if (ss != null)
                    ss.FileName = value;
            }
        }

		/// <summary>
		/// Set back to true by Initialize and DestroyObject.
		/// </summary>
		public bool enableAutoTone = true;

        /// <summary>
        /// The status set must exist before Initialize, because the GraphicBaseGameObject component
        /// is initialised with this instance.
        /// </summary>
        public CsGraphic()
        {
            LayerType = LayerType.Graphic;

            VisualStatusSet = new GraphicVisualStatusSet();
            LayerId = new CsLayerId(this, -1);//デフォルト
            Initialize();
        }

        public override void Dispose()
        {
            // DestroyObject runs only once even if Dispose is called again.
            if (!isDispose)
            {
                DestroyObject();
            }
            base.Dispose();
        }
        ~CsGraphic()
        {
            // Engine objects may only be touched on the main thread, so nothing is released here.
        }

        /// <summary>
        /// The same key becomes KeyName, LayerName and the status set name; SetName is called after
        /// the assignments so the game object sees the new key.
        /// </summary>
        public void UpdateKeyName(string keyName)
        {
            KeyName = keyName;
            LayerName = keyName;
            if (GraphicBaseGameObject != null)
            {
                GraphicBaseGameObject.SetName();
            }
            this.VisualStatusSet.Name = keyName;
        }

        /// <summary>
        /// Builds the root GameObject and its GraphicBaseGameObject component, and starts the
        /// pending tone at white.
        /// </summary>
        protected virtual void Initialize()
        {
            BaseGameObject = new GameObject();
            GraphicBaseGameObject = BaseGameObject.AddComponent<GraphicBaseGameObject>();
            GraphicBaseGameObject.Initialize(this);

            newVisualStatus.Tone = Color.white;
            enableAutoTone = true;
        }

        /// <summary>
        /// Each field is nulled after its destroy, so a repeated call skips both blocks; the
        /// component gets Dispose before its Destroy call.
        /// </summary>
        private void DestroyObject()
        {
            if (BaseGameObject != null)
            {
                GameObject.Destroy(BaseGameObject);
                BaseGameObject = null;
            }

            if (GraphicBaseGameObject != null)
            {
                GraphicBaseGameObject.Dispose();

                GameObject.Destroy(GraphicBaseGameObject);
                GraphicBaseGameObject = null;
            }
            enableAutoTone = true;
        }

        protected override void OnChangeParent(CsLayerBase parentLayer)
        {
            base.OnChangeParent(parentLayer);
            // Runs after base.OnChangeParent so that the hierarchy is rebuilt against the parent
            // that was just set.
            GraphicBaseGameObject.SetHierarchy();
        }

        /// <summary>
        /// Hook raised by SetLinkLayer only when the graphic moves from a plane to a layer.
        /// </summary>
        protected virtual void OnChangeTargetLayer()
        {
        }

        /// <summary>
        /// Hook raised by LinkPlane only when the graphic moves from a layer to a plane.
        /// </summary>
        protected virtual void OnChangeTargetPlane()
        {
        }

        public override void InsertMotionList(List<CsMotion> list)
        {
            foreach (var motion in list)
            {
                // Each motion is retargeted at this graphic's status set before the base class
                // stores the list.
                motion.ChangeTargetStatus(VisualStatusSet);
            }
            base.InsertMotionList(list);
        }

        /// <summary>
        /// Erases the image but keeps both tones; the old rectangle is invalidated first, while it
        /// still describes the displayed area. With the file flags cleared, UpdateImage then finds
        /// nothing to do. A plane-linked graphic returns to its default plane, and blur and colour
        /// mode go back to 1.0 and Normal.
        /// </summary>
        public virtual void ClearGraphic()
        {
            var oldStatus = oldVisualStatus as GraphicVisualStatus;
            var newStatus = newVisualStatus as GraphicVisualStatus;

            // 表示中の場合は消去時、強制的に再描画指定を行う
            if (oldStatus.IsDisplay)
            {
                Invalidate(this.oldVisualStatus);
            }

            // トーンのみ初期化しない
            var tone1 = oldStatus.Tone;
            var tone2 = newStatus.Tone;

            ClearMotion();
            ClearStatus();

            // グラフィックのみ初期化
            var graphicSet = this.VisualStatusSet as GraphicVisualStatusSet;
            if (graphicSet != null)
            {
                graphicSet.FileName = "";
                graphicSet.IsCreated = false;
                graphicSet.IsLoaded = false;
                graphicSet.IsManualUpdate = false;
            }

            // トーンを復元する
            oldStatus.Tone = tone1;
            newStatus.Tone = tone2;

            if (this.IsTargetPlane)
            {
                ResetLinkPlane();
            }

            blurLevel = 1.0f;
            colorMode = ColorMode.Normal;
        }


        /// <summary>
        /// Layer-linked graphics also get position and shift zeroed in both the old and new status,
        /// on top of the generic Clear.
        /// </summary>
        public override void ClearStatus()
        {
            ClearMotion();

            base.VisualStatusSet.Clear();
            if (!IsTargetPlane)
            {
                // 座標情報は初期化する
                this.VisualStatusSet.newVisualStatus.Position = Vector3.zero;
                this.VisualStatusSet.oldVisualStatus.Position = Vector3.zero;
                this.VisualStatusSet.newVisualStatus.Shift = Vector3.zero;
                this.VisualStatusSet.oldVisualStatus.Shift = Vector3.zero;
            }
        }

        #region [Status Setting Methodds]

        /// <summary>
        /// Same result as the FileName getter: null when the status set is not a
        /// GraphicVisualStatusSet.
        /// </summary>
        public string GetFilename()
        {
            string ret = null;
            var value = this.VisualStatusSet as GraphicVisualStatusSet;
            if (value != null)
                ret = value.FileName;
            return ret;
        }

        /// <summary>
        /// Setting true makes the next UpdateImage try to read the current FileName.
        /// </summary>
        public void SetStatusLoaded( bool value)
        {
            var ss = this.VisualStatusSet as GraphicVisualStatusSet;
            if (ss != null)
                ss.IsLoaded = value;
        }

        /// <summary>
        /// Queues a file load: IsLoaded true with IsCreated false makes UpdateImage take its file
        /// branch, and the attribute is stored alongside.
        /// </summary>
        public void SetStatusFileName(string fileName, ImageFlipAttribute attribute)
        {
            var ss = this.VisualStatusSet as GraphicVisualStatusSet;
            if (ss != null)
            {
                ss.FileName = fileName;
                ss.IsLoaded = true;
                ss.Attribute = attribute;
                ss.IsCreated = false;
                ss.IsManualUpdate = true;
            }
        }

        /// <summary>
        /// Queues a colour box; IsLoaded is cleared because UpdateImage checks the load flag before
        /// the create flag.
        /// </summary>
        public void SetStatusColorBox(Color32 color, Vector2 size)
        {
            var ss = this.VisualStatusSet as GraphicVisualStatusSet;
            if (ss != null)
            {
                ss.Color = color;
                ss.BoxSize = size;
                ss.IsCreated = true;
                ss.IsLoaded = false;
            }
        }

        /// <summary>
        /// Changes only the attribute and sets no reload flag, so the current image is not rebuilt.
        /// </summary>
        public void SetStatusAttribute(ImageFlipAttribute attribute)
        {
            var ss = this.VisualStatusSet as GraphicVisualStatusSet;
            if (ss != null)
            {
                ss.Attribute = attribute;
            }
        }

        #endregion

        /// <summary>
        /// Re-arms a load of the current file; with a null or empty name nothing is queued.
        /// </summary>
        public virtual void ReloadFile()
        {
            var gss = this.VisualStatusSet as GraphicVisualStatusSet;
            if (gss != null && !string.IsNullOrEmpty(gss.FileName) )
            {
                gss.IsLoaded = true; //読み込みタイミングの再設定
                gss.IsCreated = false;
            }
        }

        #region [Motion]
        /// <summary>
        /// ピクチャの移動アクションを生成し、設定する
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public override bool SetMotion(string[] param)
        {
            return MotionPlayer.SetGraphicMotion(this.VisualStatusSet, param);
        }

        public override bool InsertTopMotion(string[] param)
        {
            // Same as SetMotion, but the motion goes to the front of the queue through
            // MotionPlayer.
            return MotionPlayer.InsertTopGraphicMotion(this.VisualStatusSet, param);
        }
        #endregion

        /// <summary>
        /// A true return lets UpdateStatus go on to the position update. It is true with nothing
        /// pending or while stayUpdate is set, and false when the queued load or box creation
        /// fails. Both flags are cleared before the attempt, so a failure is not retried on later
        /// frames. On success the new rectangle is invalidated and a forced update is requested.
        /// </summary>
        private bool UpdateImage(GraphicVisualStatus status)
        {
            //予約設定のピクチャ切り替え
            if (this.stayUpdate)
                return true;

            var visualset = this.VisualStatusSet as GraphicVisualStatusSet;
            if (!visualset.IsLoaded && !visualset.IsCreated)
                return true;

            Invalidate(this.oldVisualStatus);

            var isLoaded = visualset.IsLoaded;
            var isCreated = visualset.IsCreated;
            visualset.IsLoaded = false;
            visualset.IsCreated = false;

            if (isLoaded)
            {
                if (!string.IsNullOrEmpty(visualset.FileName))
                {
                    if (ReadFile(visualset.FileName))
                    {
                        Invalidate(this.newVisualStatus);
                        this.VisualStatusSet.ForcedUpdate();
                        return true;
                    }

                    // Fallback: for "a_b" the first read fails, then "a,b" is tried with every
                    // underscore replaced by a comma.
                    if (visualset.FileName.Contains("_"))
                    {
                        string tmp = visualset.FileName.Replace('_', ',');
                        if (ReadFile(tmp))
                        {
                            Invalidate(this.newVisualStatus);
                            this.VisualStatusSet.ForcedUpdate();
                            return true;
                        }
                    }
                }
            }
            else if (isCreated)
            {
                if (CreateColorBox(visualset.Color, visualset.BoxSize))
                {
                    Invalidate(this.newVisualStatus);
                    this.VisualStatusSet.ForcedUpdate();
                    return true;
                }
            }

            // A failed load or box skips the position update for this frame; base.UpdateStatus
            // still runs in UpdateStatus.
            return false;
        }

        public override void UpdateStatus()
        {
            _ = this.VisualStatusSet.IsForcedUpdate;

            // Disposed graphics skip the image, position and base updates, since their GameObjects
            // may already be destroyed.
            if (isDispose)
            {
                return;
            }

            var vstatus = this.VisualStatusSet as GraphicVisualStatusSet;
            if (UpdateImage(vstatus.newGraphicStatus))
            {
                if (IsTarget3D)
                {
                    UpdatePosition3D(vstatus);
                }
                else
                {
                    UpdatePosition2D(vstatus);
                }
            }
            base.UpdateStatus();
        }

        /// <summary>
        /// Places the graphic for 2D. Example: position (100,50,0), shift (10,0,0) and anchor
        /// (20,30,5) give the root FlipY of (110,50,0) with z = 5. The image child gets the
        /// negation of FlipY of (20,30,0).
        /// </summary>
        private void UpdatePosition2D(GraphicVisualStatusSet status)
        {
            Vector3 anchor;
            Vector3 position, shift;
            Vector3 scale;
            bool display;
            // The non-short-circuit | makes all five getters run and fill their out values; the
            // method returns only when none of them reports a change.
            if (!(status.GetUpdateAnchor(out anchor) |
                status.GetUpdateShift(out shift) |
                status.GetUpdatePosition(out position) |
                status.GetUpdateScale(out scale) |
                status.GetUpdateDisplay(out display)))
            { return; }

            // Both the old and new rectangles are marked dirty so that the vacated area and the
            // new area are both redrawn.
            this.Invalidate(this.oldVisualStatus);
            this.Invalidate(this.newVisualStatus);


            if (GraphicBaseGameObject != null)
            {
                var topTr = GraphicBaseGameObject.transform;

                var pos = position.FlipY() + shift.FlipY();
                pos.z = anchor.z; // anchor Z が使い道なさそうなので、位置Zとして利用する
                topTr.localPosition = pos;
                topTr.localScale = scale;
            }

            if (GraphicImageGameObject != null)
            {
                var tr = GraphicImageGameObject.transform;
                anchor.z = 0;
                tr.localPosition = -anchor.FlipY();
            }
        }

        /// <summary>
        /// Same transform writes as 2D, except that the position's own z is kept and no VRAM
        /// rectangles are invalidated; the render order is then derived from Z.
        /// </summary>
        private void UpdatePosition3D(GraphicVisualStatusSet status)
        {
            Vector3 anchor;
            Vector3 position, shift;
            Vector3 scale;
            bool display;
            if (!(status.GetUpdateAnchor(out anchor) |
                status.GetUpdateShift(out shift) |
                status.GetUpdatePosition(out position) |
                status.GetUpdateScale(out scale) |
                status.GetUpdateDisplay(out display)))
            { return; }

            if (GraphicBaseGameObject != null)
            {
                var topTr = GraphicBaseGameObject.transform;

                var pos = position.FlipY() + shift.FlipY();
                topTr.localPosition = pos;
                topTr.localScale = scale;

                SetOrderByPositionZ(); //オーダーセット
            }

            if (GraphicImageGameObject != null)
            {
                var tr = GraphicImageGameObject.transform;
                anchor.z = 0;
                tr.localPosition = -anchor.FlipY();
            }
        }

        /// <summary>
        /// Works only under a CsPlane parent. Each local rectangle is shifted by the current status
        /// position truncated to int, with size kept. Example: position (12.7, 5.2) and rect
        /// (0,0,32,16) give (12,5,32,16). The unrounded position goes along to the plane.
        /// </summary>
        private void InvalidateVramRect(List<RectInt> srcRects)
        {
            var plane = ParentLayer as CsPlane;
            if (plane == null) { return; }

            var gst = this.Status as GraphicVisualStatus;
            if (gst == null) { return; }

            gst.isUpdateVram = false;

            Vector3 gstPos = gst.Position;
            int offsetX = (int)gst.Position.x;
            int offsetY = (int)gst.Position.y;

            var rectList = new List<RectInt>();

            foreach (var rect in srcRects)
            {
                // グラフィックのローカル矩形から、VRAM矩形に変換し、VRAM描画矩形のリストに追加する
                var minX = offsetX + rect.xMin;
                var minY = offsetY + rect.yMin;
                var maxX = offsetX + rect.xMax;
                var maxY = offsetY + rect.yMax;
                rectList.Add(new RectInt(minX, minY, maxX - minX, maxY - minY));
            }

            if (rectList.Count > 0)
            {
                plane?.InvalidateVramRect(gstPos, rectList);
            }
        }


        /// <summary>
        /// Only a status whose IsDisplay is true contributes its RectangleList, so hidden graphics
        /// dirty nothing.
        /// </summary>
        public virtual void Invalidate(CommonVisualStatus visualStatus)
        {
            var visual = visualStatus as GraphicVisualStatus;
            if (visual != null && visual.IsDisplay)
            {
                // 矩形HINTを元に、描画矩形を蓄積する
                this.InvalidateVramRect(visual.RectangleList);
            }
        }
        public void Invalidate()
        {
            this.Invalidate(this.newVisualStatus);
        }

        /// <summary>
        /// Prefers the 3D layer named by GetKeyNameType and falls back to the set's root layer; the
        /// 3D mode is set before reparenting.
        /// </summary>
        public void SetTargetLayer3D()
        {
            var keyTypeName = GetKeyNameType();
            var global3DLayerSet = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual3DLayerSet;

            // グラフィック指定のレイヤがあれば、そこから捜して設定する。
            var layercandidate = global3DLayerSet.GetNamedLayer(keyTypeName);
            // 無ければデフォルトのレイヤにもっていく
            var setLayer = layercandidate ?? global3DLayerSet.RootLayer;

            this.SetTarget3D();
            SetLinkLayer(setLayer);
        }

        /// <summary>
        /// Always reparents to the root of the default 2D layer set after switching to 2D mode.
        /// </summary>
        public void SetTargetLayer2D()
        {
            var visual2DLayerSet = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet;
            var rootLayer = visual2DLayerSet.RootLayer;

            this.SetTarget2D();
            SetLinkLayer(rootLayer);
        }

        /// <summary>
        /// Returns false for null and true without changes when the layer is already the parent.
        /// Otherwise it drops any plane link, including its dirty-area report, then reparents and
        /// clears IsTargetPlane.
        /// </summary>
        public virtual bool SetLinkLayer(CsLayer layer)
        {
            if (layer == null)
            {
                return false;
            }
            
            if (ParentLayer == layer)
            {
                return true;
            }

            UnlinkPlane(); 
            SetParentLayer(layer);
            bool oldTarget = IsTargetPlane;
            IsTargetPlane = false;
            if (oldTarget)
            {
                OnChangeTargetLayer();
            }

            return true;
        }

        /// <summary>
        /// The old area is invalidated while the plane is still the parent, so the plane redraws
        /// what this graphic covered.
        /// </summary>
        private void UnlinkPlane()
        {
            if( linkPlane != null )
            {
                Invalidate(this.oldVisualStatus);
            }
            linkPlane = null;
            linkPlaneName = "";
        }

        protected void SetTarget3D()
        {
            IsTarget3D = true;
            VisualStatusSet.IsPosition3D = true;
        }

        /// <summary>
        /// Leaving 3D reapplies orderPriority, replacing any order set from Z.
        /// </summary>
        protected void SetTarget2D()
        {
            IsTarget3D = false;
            VisualStatusSet.IsPosition3D = false;
            this.ResetRenderingOrder();
        }

        /// <summary>
        /// Sums the parent's and the graphic's current Z, negates it and truncates to int. Example:
        /// 2.5 + 1.0 = 3.5 gives order -3.
        /// </summary>
        protected void SetOrderByPositionZ()
        {
            float planez = this.ParentLayer?.VisualStatusSet.Now.Position.z ?? 0;
            planez += VisualStatusSet.Now.Position.z;
            SetTemporarilyRenderingOrder( (int)-(planez) );
        }

        /// <summary>
        /// Relinks at once to the new default key.
        /// </summary>
        public void SetDefaultLinkPlane(string key)
        {
            defaultLinkPlane = key;
            ResetLinkPlane();
        }

        /// <summary>
        /// デフォルトリンクへ戻す
        /// </summary>
        public void ResetLinkPlane()
        {
            SetLinkPlane(defaultLinkPlane);
        }

        /// <summary>
        /// Only stores the key; nothing changes until SetLinkPlane() is called.
        /// </summary>
        public void PresetLinkPlane(string key)
        {
            preLinkPlaneKey = key;
            return;
        }

        public bool SetLinkPlane()
        {
            // The staged key is cleared before use, so a second call passes null and returns
            // false.
            string key = this.preLinkPlaneKey;
            this.preLinkPlaneKey = null;

            return this.SetLinkPlane(key);
        }
        /// <summary>
        /// Looks the key up in the PlaneManager and routes to the typed overload for CsPlane,
        /// CsColorPlane or CsVideoPlane, in that order. Any other result, or a null key, returns
        /// false.
        /// </summary>
        public bool SetLinkPlane(string key)
        {
            if (key == null)
            {
                return false;
            }

            {
                var planeBase = KeyManager<PlaneManager, CsPlaneBase>.Instance[key];
                {
                    var plane = planeBase as CsPlane;
                    if (plane != null)
                    {
                        return this.SetLinkPlane(plane);
                    }
                }

                {
                    var plane = planeBase as CsColorPlane;
                    if (plane != null)
                    {
                        return this.SetLinkPlane(plane);
                    }
                }

                {
                    var plane = planeBase as CsVideoPlane;
                    if (plane != null)
                    {
                        return this.SetLinkPlane(plane);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// ChangeLinkGraphic runs only when LinkPlane actually reparented, not when this plane was
        /// already the parent.
        /// </summary>
        public virtual bool SetLinkPlane(CsPlane plane)
        {
            (bool success, bool createPlane) = this.LinkPlane(plane);

            if (createPlane)
            {
                plane.ChangeLinkGraphic();
            }

            return success;
        }

        public virtual bool SetLinkPlane(CsPlaneBase plane)
        {
            (bool success, _) = this.LinkPlane(plane);
            return success;
        }

        public virtual bool SetLinkPlane(CsColorPlane plane)
        {
            (bool success, _) = this.LinkPlane(plane);
            return success;
        }

        public virtual bool SetLinkPlane(CsVideoPlane plane)
        {
            bool success;
            (success, _) = this.LinkPlane(plane);
            return success;
        }

        /// <summary>
        /// Returns (success, changed): (false,false) for null, (true,false) when already parented,
        /// and (true,true) after a relink. The old status is invalidated before reparenting and the
        /// new one after. That way the previous parent plane and the new one each receive a dirty
        /// rectangle.
        /// </summary>
        private (bool success, bool createPlane) LinkPlane(CsPlaneBase plane)
        {
            if (plane == null)
            {
                return (false, false);
            }

            if (ParentLayer == plane)
            {
                return (true, false);
            }

            // Named oldTarget, but it is true when the graphic was layer-linked before this call.
            bool oldTarget = !IsTargetPlane;

            IsTargetPlane = true;

            SetTarget2D();
            linkPlane = plane;
            linkPlaneName = plane.KeyName;

            this.Invalidate(this.oldVisualStatus);

            //プレーンリンク
            SetParentLayer(plane);

            this.Invalidate(this.newVisualStatus);

            if (oldTarget)
            {
                OnChangeTargetPlane();
            }

            return (true, true);
        }

        public CsPlaneBase GetLinkPlane()
        {
            return linkPlane;
        }

        /// <summary>
        /// Zero unless the link is a CsPlane; otherwise the plane's VRAM width and height.
        /// </summary>
        public Vector2 GetLinkPlaneSize()
        {
            var plane = linkPlane as CsPlane;
            if (plane == null) { return Vector2.zero; }

            return new Vector2(plane.VramRect.width, plane.VramRect.height);
        }

        /// <summary>
        /// Converts the mask object's world centre and scale into a rect with a bottom-left origin.
        /// Example: centre (0,0) and scale (1920,1080) give Rect(-960,-540,1920,1080). Without a
        /// mask object, position and size stay zero.
        /// </summary>
        public Rect GetLinkPlaneRect()
        {
            var plane = linkPlane as CsPlane;
            if (plane == null) { return Rect.zero; }

            Vector3 pos = Vector3.zero;
            Vector2 size = Vector2.zero;

            if (plane.PlaneVramMaskGameObject != null)
            {
                pos = plane.PlaneVramMaskGameObject.gameObject.transform.localToWorldMatrix.MultiplyPoint(pos);
                size = plane.PlaneVramMaskGameObject.gameObject.transform.localScale;
            }
            else if (plane is CsFesPlane fesPlane)
            {
                if (fesPlane.PlaneFesVramMaskGameObject != null)
                {
                    pos = fesPlane.PlaneFesVramMaskGameObject.gameObject.transform.localToWorldMatrix.MultiplyPoint(pos);
                    size = fesPlane.PlaneFesVramMaskGameObject.gameObject.transform.localScale;
                }
            }

            pos.x = pos.x - size.x * 0.5f;
            pos.y = pos.y + size.y * 0.5f;

            return new Rect(pos.x, (pos.y - size.y), size.x, size.y);
        }

        /// <summary>
        /// The base version reports failure, so a plain CsGraphic's UpdateImage returns false
        /// whenever a file load is pending.
        /// </summary>
        public virtual bool ReadFile(string fileName)
        {
            return false;
        }

        /// <summary>
        /// The base version reports failure, as ReadFile does, for pending colour boxes.
        /// </summary>
        public virtual bool CreateColorBox(Color32 color, Vector2 size)
        {
            return false;
        }

        public void ChangeGameObjectSibling(int sibling)
        {
            if (this.GraphicBaseGameObject != null)
            {
                this.GraphicBaseGameObject.transform.SetSiblingIndex(sibling);
            }
        }

        #region [Attribute]

        /// <summary>
        /// Stored in save data as its int value.
        /// </summary>
        public enum ColorMode : int
        {
            Normal = 0,
            Mono = 1,
            Sepia = 2,
            NP = 3,
        };

        public class AttributeInfo
        {
            public int x;
            public int y;
            public int width;
            public int height;
            public int color;
        }


        public virtual void SetColorMode(ColorMode mode)
        {
            colorMode = mode;
        }

        public ColorMode GetColorMode()
        {
            return colorMode;
        }

        public virtual void SetBlurLevel( float level )
        {
            blurLevel = level;
        }

        public float GetBlurLevel()
        {
            return blurLevel;
        }

        public virtual Rect GetBoundingBox()
        {
            return Rect.zero;
        }

        /// <summary>
        /// The base version has no attributes and returns null for any id.
        /// </summary>
        public virtual AttributeInfo GetAttribute(int id)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// The clone gets new GameObjects and copies of the link fields and render settings, but no
        /// parent layer is set here.
        /// </summary>
        public virtual CsGraphic MakeClone()
        {
            CsGraphic clone = new CsGraphic();
            clone.linkPlane = this.linkPlane;
            clone.linkPlaneName = this.linkPlaneName;
            clone.orderPriority = this.orderPriority;
            clone.colorMode = this.colorMode;
            clone.blurLevel = this.blurLevel;
            clone.referenceId = this.referenceId;
            if (this.Attribute != null)
            {
                foreach (var att in this.Attribute)
                {
                    clone.Attribute.Add(att.Key, att.Value);
                }
            }
            return clone;
        }

        #region [RenderingOrder]

        public virtual void SetRenderingOrder(int order)
        {
            orderPriority = order;
        }

        /// <summary>
        /// The base version ignores temporary orders; SetOrderByPositionZ relies on an override to
        /// take effect.
        /// </summary>
        public virtual void SetTemporarilyRenderingOrder(int order)
        {
            return;
        }

        public void ResetRenderingOrder()
        {
            SetRenderingOrder(orderPriority);
        }
        #endregion

        #region [Save&Load]
        /// <summary>
        /// The link plane key is written only while linked; FileName can be null when the status
        /// set is not a GraphicVisualStatusSet.
        /// </summary>
        public override void OnSaveData(SaveBuffer saveBuffer)
        {
            base.OnSaveData(saveBuffer);

            saveBuffer.SetString(strFilename, FileName);
            if (linkPlane != null)
            {
                saveBuffer.SetString(strLinkPlane, linkPlane.KeyName);
            }
            saveBuffer.SetInt(strOrderPriority, orderPriority);
            saveBuffer.SetInt(strColorMode, (int)colorMode);
            saveBuffer.SetInt(strReferenceID, referenceId);
            saveBuffer.SetFloat(strBlurLevel, blurLevel);
        }

        /// <summary>
        /// An empty file name clears the graphic; otherwise a load is queued for the next
        /// UpdateStatus. The settings read afterwards overwrite the blur and colour mode that
        /// ClearGraphic reset. The plane key is only stored here, and OnAfterLoad links to it.
        /// </summary>
        public override bool OnLoadData(SaveBuffer saveBuffer)
        {
            bool result = base.OnLoadData(saveBuffer);

            var visualset = this.VisualStatusSet as GraphicVisualStatusSet;
            if (visualset != null)
            {

                var fileName = saveBuffer.GetString(strFilename);
                if (string.IsNullOrEmpty(fileName))
                {
                    this.FileName = "";
                    this.ClearGraphic();
                }
                else
                {
                    visualset.FileName = fileName;
                    visualset.IsLoaded = true;
                }
            }

            linkPlaneName = saveBuffer.GetString(strLinkPlane);
            orderPriority = saveBuffer.GetInt(strOrderPriority);
            colorMode = (ColorMode)saveBuffer.GetInt(strColorMode);
            referenceId = saveBuffer.GetInt(strReferenceID);
            blurLevel = saveBuffer.GetFloat(strBlurLevel);

            return result;
        }

        /// <summary>
        /// デバッグデータ出力
        /// </summary>
        /// <param name="saveBuffer"></param>
        /// <param name="text"></param>
        public override void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
        {
            // Each value is read back from the buffer, assigned to this instance's field and then
            // printed.
            base.OnDebugData(saveBuffer, text);

            text.Add(@"[CsGraphic]");

            if (this.VisualStatusSet is GraphicVisualStatusSet)
            {
                var fileName = saveBuffer.GetString(strFilename);
                text.Add(@"filename : " + fileName);
            }

            linkPlaneName = saveBuffer.GetString(strLinkPlane);
            text.Add(@"linkPlane : " + linkPlaneName);

            orderPriority = saveBuffer.GetInt(strOrderPriority);
            text.Add($"{strOrderPriority} : {orderPriority}");

            colorMode = (ColorMode)saveBuffer.GetInt(strColorMode);
            text.Add($"{strColorMode} : {colorMode}");

            referenceId = saveBuffer.GetInt(strReferenceID);
            text.Add($"{strReferenceID} : {referenceId}");

            blurLevel = saveBuffer.GetFloat(strBlurLevel);
            text.Add($"{strBlurLevel} : {blurLevel}");
        }

        public override List<string> GetSavePackKeys()
        {
            // Appends this class's six keys to the keys collected by the base class.
            List<string> lList = base.GetSavePackKeys();
            lList.Add(strFilename);
            lList.Add(strLinkPlane);
            lList.Add(strOrderPriority);
            lList.Add(strColorMode);
            lList.Add(strReferenceID);
            lList.Add(strBlurLevel);

            return lList;
        }

        #endregion

        /// <summary>
        /// セーブデータのロード完了後に呼ばれる
        /// </summary>
        /// <returns></returns>
        public override bool OnAfterLoad()
        {
            // Relinking waits until loading is complete; a null key skips it, and any other key
            // goes through SetLinkPlane(string).
            bool result = base.OnAfterLoad();

            if (linkPlaneName != null)
            {
                this.SetLinkPlane(linkPlaneName);
            }

            return result;
        }
    }
}

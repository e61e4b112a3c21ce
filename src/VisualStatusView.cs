/*
 * Developer panel that shows and edits the visual status of one selected object: a BG, CG, EG or
 * FG graphic, a plane, or the relative status or camera. SetTarget and SetBank choose the object,
 * SetVisualStatus looks it up through the key managers and keeps its status set, and the Display
 * methods push anchor, position, scale and rotation into the four InputVector children by index.
 * Changes come back from the children through OnValueChanged, from arrow keys and the mouse wheel
 * in Update, and from drags on the screen input layer, where a left drag moves and a right drag
 * scales or rotates. The panel can itself be dragged, and ToggleView pushes each manager's status
 * when the panel opens and pops it when the panel closes.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DalraDor.Status;
using DalraDor.UnityUI;
using DalraDor.Module;

namespace DalraDor
{
    //========================================================
    //========================================表示ステータス
    //========================================================
    //【表示ステータス】[Component]
    //========================================================
    public class VisualStatusView : MonoBehaviour, IParentInputVector
    {
        /// <summary>
        /// The index order is fixed: 0 anchor, 1 position, 2 scale, 3 rotation, matching the
        /// InputID cases in OnValueChanged and the indices used by the Display methods.
        /// </summary>
        public InputVector[] children;
        private bool isInputFocused
        {
            get
            {
                foreach (InputVector input in children)
                {
                    // A null child counts as not focused.
                    if (input?.isFocused ?? false) { return true; }
                }
                return false;
            }
        }

        private int selectedTarget = 0;
        private int selectedBank = 0;
        /// <summary>
        /// Remembers the last bank for each target, so switching back to a target restores its
        /// bank.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, int> selectedBanks = new System.Collections.Generic.Dictionary<int, int>();
        /// <summary>
        /// Indexed by selectedTarget: the first four entries line up with graphicTypes, 4 is planes
        /// and 5 is the relative status or camera.
        /// </summary>
        private string[] TargetNames = new[] { "BG", "CG", "EG", "FG", "PL", "Cam" };
        private GraphicType[] graphicTypes = new[] { GraphicType.Bg, GraphicType.Cg, GraphicType.Eg, GraphicType.Fg };

        private RectTransform rectTransform = null;
        private LayerInput layerInputUI = null;
        private LayerInput layerInputScreen = null;
        private Vector2 Position = new Vector2();
        private Vector2 Size = new Vector2();
        private Vector2 LayerInputSize = new Vector2();

        /// <summary>
        /// The handles returned by AddDragEvent; the right-button one is checked so the wheel is
        /// ignored during a right drag.
        /// </summary>
        private DragEventInfo dragEventLeft = null;
        private DragEventInfo dragEventRight = null;

        //表示への参照
        public UnityEngine.UI.Text ViewText = null;
        public UnityEngine.UI.Text ViewFile = null;
        public UnityEngine.UI.Text ViewColor = null;
        public UnityEngine.UI.Text ViewTone = null;
        public UnityEngine.UI.Text ViewDisplay = null;

        //各種参照
        private GraphicManager graphicManager = null;
        private PlaneManager planeManager = null;
        private RelativeStatusManager relativeStatusManager = null;
        private CameraManager cameraManager = null;

        //表示状態
        private bool IsActive = false;

        //ビジュアルステータス
        private CommonVisualStatusSet statusSet = null;

        #region 開始
        //開始
        void Awake()
        {
            // The scale field (index 2) is shown as a percentage.
            children[2]?.SetPercent(true);
            foreach (InputVector input in children)
            {
                // Links each child back to this panel so its edits arrive in OnValueChanged.
                input.SetParent(this);
            }

            graphicManager = KeyManager<GraphicManager, CsGraphic>.Instance;
            planeManager = KeyManager<PlaneManager, CsPlaneBase>.Instance;
            relativeStatusManager = KeyManager<RelativeStatusManager, RelativeStatus>.Instance;
            cameraManager = KeyManager<CameraManager, CsCamera>.Instance;

            // 位置とサイズ
            {
                rectTransform = this.gameObject.GetComponent<RectTransform>();
                // The panel size in window pixels, which GetLayerInputRect converts into
                // screen-resolution units.
                Size = rectTransform.sizeDelta;
                Position = new Vector2(0, 0);
                Rect rect = GetLayerInputRect();
                this.layerInputUI = new LayerInput(InputLayerType.System, InputPriority.VisualStatus, rect);
                // SetRect reads the LayerInputSize computed by GetLayerInputRect just above, so
                // the two calls must stay in this order.
                SetRect();
                rect = layerInputUI.LayerRect;

                layerInputUI.AddDragEvent(DragButtonID.Touch, new EventHandler<DragEventArgs>(OnDragEvent));
                layerInputUI.SetActive(false);
            }
            // 画面キー
            {
                // A second input layer with its own priority and no rectangle; it routes left and
                // right drags to OnDragEventScreen and holds the arrow keys.
                this.layerInputScreen = new LayerInput(InputLayerType.System, InputPriority.VisualStatusDrag);
                dragEventLeft  = layerInputScreen.AddDragEvent(DragButtonID.Touch     , new EventHandler<DragEventArgs>(OnDragEventScreen));
                dragEventRight = layerInputScreen.AddDragEvent(DragButtonID.RightButton, new EventHandler<DragEventArgs>(OnDragEventScreen));
                layerInputScreen.SetActive(false);

                layerInputScreen.AddKey(KeyCode.LeftArrow);
                layerInputScreen.AddKey(KeyCode.RightArrow);
                layerInputScreen.AddKey(KeyCode.UpArrow);
                layerInputScreen.AddKey(KeyCode.DownArrow);
            }
            // IsActive starts true while both input layers start inactive, so the first ToggleView
            // call sets it false and deactivates the panel.
            IsActive = true;

            //解像度切り替えイベント
            SingletonClass<DalraDorEvent>.Instance.AddResolutionEvent(OnChangeResolution);
        }
        //開始（Start）
        void Start()
        {
            // Shows the initial selection, target 0 and bank 0, and places the panel at Position
            // (0, 0).
            SetVisualStatus();
            OnChangePosition(Position);
        }
        //更新処理
        void Update()
        {
            MoveWithCursorKeys();
        }
        //カーソルキーで移動
        private void MoveWithCursorKeys()
        {
            // Nothing is edited before an object is selected, or while a child field has focus, so
            // arrow keys typed into a field do not move the object.
            if (statusSet == null) { return; }
            if (isInputFocused) { return; }

            // ホイールによる拡大縮小
            if (!dragEventRight.IsDragging)
            {
                float scrollY = UnityEngine.Input.mouseScrollDelta.y;
                if (!Mathf.Approximately(scrollY, 0f))
                {
                    float oldScale = statusSet.Now.Scale.x;
                    // Each wheel notch adds or removes 0.01 of scale; for example, 1.0 with a
                    // scroll of 1 becomes 1.01, applied equally to x and y with z held at 1.
                    float newScale = oldScale + scrollY * 0.01f;
                    statusSet.Now.Scale = new Vector3(newScale, newScale, 1.0f);
                    DisplayScale();
                }
            }

            // Each press gives one step, and pressing opposite arrows together cancels to 0; the
            // down arrow adds +1 to y.
            int diffX = layerInputScreen[KeyCode.RightArrow].Down() ? 1 : 0;
            diffX -= layerInputScreen[KeyCode.LeftArrow].Down() ? 1 : 0;

            int diffY = layerInputScreen[KeyCode.DownArrow].Down() ? 1 : 0;
            diffY -= layerInputScreen[KeyCode.UpArrow].Down() ? 1 : 0;

            if (diffX == 0 && diffY == 0) { return; }

            if (UnityEngine.Input.GetKey(KeyCode.LeftShift)
            || UnityEngine.Input.GetKey(KeyCode.RightShift)
            ) {
                // Holding either Shift key makes each step 10 units.
                diffX *= 10;
                diffY *= 10;
            }

            statusSet.Now.Position += new Vector3(diffX, diffY, 0.0f);
            DisplayPosition();
        }
        //【表示状態を切り替える】
        public void ToggleView()
        {
            IsActive = !IsActive;
            this.gameObject.SetActive(IsActive);
            layerInputUI.SetActive(IsActive);
            layerInputScreen.SetActive(IsActive);

            if (IsActive)
            {
                // Each manager's PushStatus on opening is paired with PopStatus on closing, in the
                // same order of managers.
                KeyManager<GraphicManager, CsGraphic>.Instance.PushStatus();
                KeyManager<PlaneManager, CsPlaneBase>.Instance.PushStatus();
                KeyManager<RelativeStatusManager, RelativeStatus>.Instance.PushStatus();
                KeyManager<CameraManager, CsCamera>.Instance.PushStatus();
                // The object is looked up again after the push, so statusSet and the fields
                // reflect the current state.
                SetVisualStatus();
            }
            else
            {
                KeyManager<GraphicManager, CsGraphic>.Instance.PopStatus();
                KeyManager<PlaneManager, CsPlaneBase>.Instance.PopStatus();
                KeyManager<RelativeStatusManager, RelativeStatus>.Instance.PopStatus();
                KeyManager<CameraManager, CsCamera>.Instance.PopStatus();
            }

            SingletonClass<ModuleManager>.Instance.ToggleDevelopView(IsActive);
        }
        //【解像度切り替えイベント】
        public void OnChangeResolution(object sender, ResolutionEventArgs e)
        {
            // Keeps the input area on the panel's window pixels: Position is in screen-resolution
            // units, so it scales by the old over the new window size as LayerInputSize does.
            // Example: x 400 going from a 1920 to a 1280 window becomes 600.
            Position.x = Position.x * e.oldScreenSize.x / e.newScreenSize.x;
            Position.y = Position.y * e.oldScreenSize.y / e.newScreenSize.y;

            // The returned rect is not needed here; the call recomputes LayerInputSize for the new
            // window size, which SetRect then combines with the rescaled Position.
            GetLayerInputRect();
            SetRect();
        }

        //[レイヤーInput：入力範囲取得]
        private Rect GetLayerInputRect()
        {
            Vector2 screenSize = SingletonClass<SystemData>.Instance.ScreenResolution;
            Vector2 windowResolution = SingletonClass<SystemData>.Instance.WindowResolution;
            windowResolution.x = Screen.width;
            windowResolution.y = Screen.height;

            // Converts the panel size into screen-resolution units using the live Screen size; for
            // example, 300 window pixels with a 1920 screen width and a 960 window width become
            // 600.
            float width  = Size.x * screenSize.x / windowResolution.x;
            float height = Size.y * screenSize.y / windowResolution.y;
            LayerInputSize = new Vector2(width, height);

            return new Rect(0, 0, LayerInputSize.x, LayerInputSize.y);
        }

        //【ファイルパス・ファイル名の表示】
        private void SetFilePath(string path)
        {
            ViewFile.text = path;
        }
        //【表示ステータスの設定】
        private void SetVisualStatus()
        {
            // For example, target 1 with bank 2 shows "CG 2".
            string message = string.Format("{0} {1}", TargetNames[selectedTarget], selectedBank);
            ViewText.text = message;
            // Cleared first so planes, the relative status, the camera and failed lookups show an
            // empty path.
            SetFilePath("");

            switch (selectedTarget)
            {
            // BG, CG, EG, FG
            case 0:
            case 1:
            case 2:
            case 3:
                {
                    GraphicType type = graphicTypes[selectedTarget];
                    string name = graphicManager.GetKeyString(type, selectedBank);
                    CsGraphic graphic = graphicManager[name];
                    // When the object is missing, this returns before DisplayStatus, so statusSet
                    // and the fields keep the previous object while the header already names the
                    // new one.
                    if (graphic == null) { return; }
                    statusSet = graphic.VisualStatusSet;

                    SetFilePath(graphic.FileName);
                }
                break;
            // PlaneManager
            case 4:
                {
                    string name = planeManager.GetKeyString(selectedBank);
                    CsPlaneBase plane = planeManager[name];
                    if (plane == null) { return; }
                    statusSet = plane.VisualStatusSet;
                }
                break;
            // Relative, Camera = 平行移動だけ
            case 5:
                {
                    // Bank 0 of target 5 is the relative status and every other bank is a camera,
                    // with the bank number passed straight to the camera key lookup.
                    if (selectedBank == 0)
                    {
                        string name = relativeStatusManager.GetKeyString(selectedBank);
                        RelativeStatus relative = relativeStatusManager[name];
                        if (relative == null) { return; }
                        statusSet = relative.VisualStatusSet;
                    }
                    else
                    {
                        string name = cameraManager.GetKeyString(selectedBank);
                        CsCamera camera = cameraManager[name];
                        if (camera == null) { return; }
                        statusSet = camera.VisualStatusSet;
                    }
                }
                break;

            // Any other target id leaves statusSet unchanged and refreshes nothing.
            default: return;
            }

            DisplayStatus();
        }

        //【ターゲットの設定】
        public void SetTarget(int id)
        {
            if (selectedTarget == id) { return; }
            // Saves the bank of the target being left; for example, BG at bank 3, then PL (no
            // saved entry, so 0), then back to BG restores bank 3.
            selectedBanks[selectedTarget] = selectedBank;

            selectedTarget = id;
            if (!selectedBanks.TryGetValue(id, out int selectBank))
            {
                selectBank = 0;
            }
            selectedBank = selectBank;

            SetVisualStatus();
        }
        //【バンクの設定】
        public void SetBank(int bank)
        {
            if (selectedBank == bank) { return; }
            selectedBank = bank;
            SetVisualStatus();
        }
        //【値変更イベント】
        //[IParentInputVector]
        public void OnValueChanged(InputVector obj, Vector3 value)
        {
            // The InputID selects the property in the same order as children; any id outside 0 to
            // 3 changes nothing.
            int inputID = obj.InputID;
            Debug.Log($"ChangeValue [{inputID}] : {value}");
            switch (inputID)
            {
            case 0:
                statusSet.Now.Anchor = value;
                DisplayBase();
                break;
            case 1:
                statusSet.Now.Position = value;
                DisplayPosition();
                break;
            case 2:
                statusSet.Now.Scale = value;
                DisplayScale();
                break;
            case 3:
                statusSet.Now.Rotate = value;
                DisplayRotate();
                break;
            }
        }

        //【表示ステータスを表示する】
        private void DisplayStatus()
        {
            DisplayBase();
            DisplayPosition();
            DisplayScale();
            DisplayRotate();

            // Colour is shown as 0–255 bytes through Color32, while tone is shown as floats with
            // two decimals.
            Color32 color = statusSet.Now.Color;
            ViewColor.text = $"RGBA({color.r}   {color.g}   {color.b}   {color.a})";

            Color tone = statusSet.Now.Tone;
            ViewTone.text = ColorToString(tone);

            bool bDisplay = statusSet.Now.IsDisplay;
            ViewDisplay.text = bDisplay ? "ON" : "OFF";
        }
        private string ColorToString(Color color)
        {
            var sb = new StringBuilder();
            sb.Append("RGBA(");
            sb.Append($"{color.r:f2}  ");
            sb.Append($"{color.g:f2}  ");
            sb.Append($"{color.b:f2}  ");
            sb.Append($"{color.a:f2})");
            return sb.ToString();
        }
        private void DisplayBase()
        {
            Vector3 value = statusSet.Now.Anchor;
            DisplayVector(0, value);
        }
        private void DisplayPosition()
        {
            Vector3 position = statusSet.Now.Position;
            DisplayVector(1, position);
        }
        private void DisplayScale()
        {
            Vector3 scale = statusSet.Now.Scale;
            DisplayVector(2, scale);
        }
        private void DisplayRotate()
        {
            Vector3 rotate = statusSet.Now.Rotate;
            DisplayVector(3, rotate);
        }
        private void DisplayVector(int index, Vector3 value)
        {
            InputVector input = children[index];
            input.SetValue(value);
        }

        //【位置変更通知】
        private void OnChangePosition(Vector2 position)
        {
            // Converts game coordinates to window pixels and then moves the origin to the screen
            // centre for localPosition; for example, (0, 0) in a 1280 by 720 window becomes (-640,
            // -360).
            Vector2 pos = SystemData.GetPositionWindowFromGame(position);

            float posX = pos.x - (Screen.width / 2);
            float posY = pos.y - (Screen.height / 2);
            pos = new Vector2(posX, posY);
            rectTransform.localPosition = pos;
        }

        //【レイヤー入力：矩形化】
        private void SetRect()
        {
            // The panel's input rectangle, in screen-resolution units, at its committed Position.
            Rect rect = new Rect(Position.x, Position.y, LayerInputSize.x, LayerInputSize.y);
            layerInputUI.LayerRect = rect;
        }
        //レイヤー入力サイズを考慮し、スクリーン解像度内に補正する
        private Vector2 NormalizeDelta(Vector2 position)
        {
            Vector2 screenSize = SingletonClass<SystemData>.Instance.ScreenResolution;
            // Uses the whole panel size, not just its corner, and fits it against the full
            // screen-resolution area; only the resulting top-left corner is returned.
            Rect uiRect   = new Rect(position.x, position.y, LayerInputSize.x, LayerInputSize.y);
            Rect areaRect = new Rect(0, 0, screenSize.x, screenSize.y);
            uiRect = uiRect.Inner(areaRect);
            return new Vector2(uiRect.x, uiRect.y);
        }

        //【ドラッグイベント】
        public void OnDragEvent(object sender, DragEventArgs e)
        {
            switch (e.Type)
            {
            case DragEventArgs.EventType.Start:
                DragStart(e);
                break;

            case DragEventArgs.EventType.Move:
                DragMove(e);
                break;

            case DragEventArgs.EventType.End:
                DragEnd(e);
                break;
            }
        }
        //【ドラッグ開始】
        private void DragStart(DragEventArgs e)
        {
        }
        //【ドラッグ終了】
        private void DragEnd(DragEventArgs e)
        {
            // Position and the input rectangle change only here; during the move only the drawn
            // panel follows the drag.
            Position = NormalizeDelta(Position + e.DeltaPosition);
            SetRect();
        }
        //【ドラッグ移動】
        private void DragMove(DragEventArgs e)
        {
            // Position is unchanged during the drag, so each move places the panel at its start
            // position plus the event's delta.
            Vector2 pos = NormalizeDelta(Position + e.DeltaPosition);
            OnChangePosition(pos);
        }

        #endregion

        #region 画面キーのドラッグ処理

        //【画面キーのドラッグイベント】
        public void OnDragEventScreen(object sender, DragEventArgs e)
        {
            switch (e.Type)
            {
            case DragEventArgs.EventType.Start:
                DragStartScreen(e);
                break;

            case DragEventArgs.EventType.Move:
                DragMoveScreen(e);
                break;

            case DragEventArgs.EventType.End:
                DragEndScreen(e);
                break;
            }
        }
        /// <summary>
        /// Captured when a screen drag starts; each move recomputes from these values plus the
        /// delta rather than adding to the current status.
        /// </summary>
        private Vector3 dragStartPosition;
        private float dragStartScale;
        private float dragStartRotate;

        //【ドラッグ開始】
        private void DragStartScreen(DragEventArgs e)
        {
            if (statusSet == null) { return; }
            var status = statusSet.Now;
            switch (e.ID)
            {
            case DragButtonID.Touch:
                dragStartPosition = status.Position;
                break;
            case DragButtonID.RightButton:
                dragStartScale = status.Scale.x;
                dragStartRotate = status.Rotate.z;
                break;
            }
        }
        //【ドラッグ移動】
        private void DragMoveScreen(DragEventArgs e)
        {
            if (statusSet == null) { return; }
            var status = statusSet.Now;

            DragButtonID id = e.ID;
            if (id == DragButtonID.Touch)
            {
                //オブジェクトをドラッグしたら移動
                Vector3 position = dragStartPosition + (Vector3)e.DeltaPosition;
                status.Position = position;
                DisplayPosition();
            }
            else if (id == DragButtonID.RightButton)
            {
                // 上下で拡大縮小、左右で回転
                float deltaY = e.DeltaPosition.y;
                float deltaX = e.DeltaPosition.x;

                // The larger axis decides the action, and the other property is reset to its start
                // value so one drag only scales or only rotates; for example, a delta of (5, -30)
                // gives a scale of 1.0 - (-30 / 100) = 1.3 from 1.0.
                if (Mathf.Abs(deltaY) >= Mathf.Abs(deltaX))
                {
                    float newScale = dragStartScale - deltaY / 100f;
                    status.Scale = new Vector3(newScale, newScale, 1.0f);
                    Vector3 rotate = status.Rotate;
                    rotate.z = dragStartRotate;
                    status.Rotate = rotate;
                    DisplayScale();
                    DisplayRotate();
                }
                else
                {
                    Vector3 rotate = status.Rotate;
                    // One unit of horizontal delta turns one degree of z; for example, a delta of
                    // (45, 10) adds 45 to the starting rotation.
                    rotate.z = dragStartRotate + deltaX;
                    status.Rotate = rotate;
                    float scale = dragStartScale;
                    status.Scale = new Vector3(scale, scale, 1.0f);
                    DisplayScale();
                    DisplayRotate();
                }
            }
        }

        //【ドラッグ終了】
        private void DragEndScreen(DragEventArgs e)
        {
        }

        #endregion
    }
}

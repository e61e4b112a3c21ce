/*
 * Lists the label names from the development tool's current script model as buttons, and sends the
 * label behind a clicked button to that tool. Public calls only set flags; Update consumes them on
 * the next frame, so a rebuild happens during the view's own update and not at call time. One
 * automatic build also runs on the second Update, and the R key forces a rebuild. The S key
 * toggles the view through CheckToggleDisplay, which its owner calls.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Val;
using DalraDor.File;
using DalraDor.Develop;
using DalraDor.Status;
using DalraDor.Script;

namespace DalraDor
{
    //====================================================
    //========================================シーン選択
    //====================================================
    public class SceneSelectView : CsScrollView
    {
        /// <summary>
        /// Keyed by label name, and the same string becomes the button text, so OnButtonClick maps
        /// a button back to its label through this key; a repeated name keeps the last entry.
        /// </summary>
        Dictionary<string, LabelInfo> LabelList = new Dictionary<string, LabelInfo>();

        //Develop
        private DevelopBase develop = null;

        //リスト更新状態
        private bool isUpdatedLabel = false;
        /// <summary>
        /// Both flags are raised by the public methods and cleared by Update as it acts on them.
        /// </summary>
        private bool isUpdatingLabel = false;

        /// <summary>
        /// Counts frames down to the automatic build: 2 becomes 1 on the first Update and 0 on the
        /// second, which triggers CreateSceneList once, and it then stays at 0.
        /// </summary>
        private int updateTime = 2;

        //---------------------------------------------------------
        //入力キー
        //---------------------------------------------------------
        public LayerInput LayerInput { get; private set; } = null;

        //【初期化】
        private bool isInitialized = false;
        /// <summary>
        /// Update calls this on its first frame if nothing called it earlier, so LayerInput stays
        /// null until then.
        /// </summary>
        public void Initialize()
        {
            isInitialized = true;
            {
                Rect rect = GetLayerInputRect();
                this.LayerInput = new LayerInput(InputLayerType.System, InputPriority.SceneSelect, rect);
                this.LayerInput.AddKey(KeyCode.S);
                this.LayerInput.AddKey(KeyCode.R);
            }

            //解像度切り替えイベント
            SingletonClass<DalraDorEvent>.Instance.AddResolutionEvent(OnChangeResolution);
        }
        //【開始】
        override protected void Start()
        {
            base.Start();
            SetPosition();

            // Unity runs Start before the first Update, so develop is already set when the
            // countdown first calls CreateSceneList.
            develop = SingletonMonoBehaviour<DalraDor>.Instance.Develop;
        }
        //【更新処理】
        override protected void Update()
        {
            bool isUpdate = false;
            if (updateTime > 0)
            {
                int num = --updateTime;
                if (num == 0)
                {
                    isUpdate = true;
                }
            }

            if (!isInitialized)
            {
                // Must come before the R key check below, which reads LayerInput.
                Initialize();
            }

            base.Update();

            //スクロールビューの更新処理
            if (isUpdatingLabel)
            {
                // When both flags are raised in the same frame, the placeholder is drawn and then
                // replaced at once by the rebuilt list below.
                isUpdatingLabel = false;
                DisplayUpdating();
            }
            if (isUpdatedLabel || isUpdate || this.LayerInput[KeyCode.R].Down())
            {
                isUpdatedLabel = false;
                CreateSceneList();
            }
        }
        //【解像度切り替えイベント】
        public void OnChangeResolution(object sender, ResolutionEventArgs e)
        {
            Rect rect = GetLayerInputRect();
            this.LayerInput.LayerRect = rect;
            SetPosition();
        }

        //[レイヤーInput：入力範囲取得]
        private Rect GetLayerInputRect()
        {
            // The input area is 160 by 400 window pixels, converted into screen-resolution units;
            // for example, with a 1920-wide screen resolution and a 960-wide window, the width
            // becomes 320.
            Rect rect = new Rect(0, 0, 160, 400);

            Vector2 screenSize = SingletonClass<SystemData>.Instance.ScreenResolution;
            Vector2 windowResolution = SingletonClass<SystemData>.Instance.WindowResolution;
            // The current Screen size replaces the stored window resolution as the divisor.
            windowResolution.x = Screen.width;
            windowResolution.y = Screen.height;
            rect.width  = rect.width  * screenSize.x / windowResolution.x;
            rect.height = rect.height * screenSize.y / windowResolution.y;
            return rect;
        }
        //[ＵＩ位置 設定]
        private void SetPosition()
        {
            RectTransform rectTransform = base.gameObject.GetComponent<RectTransform>();
            if (rectTransform == null) { return; }

            Vector2 systemResolution = SingletonClass<SystemData>.Instance.WindowResolution;
            float width  = systemResolution.x;
            float height = systemResolution.y;

            // Offsets the view from its parent's centre by half the size difference; a 200-wide
            // view in a 1280-wide window gives -540, and y is negated below so the top edge lines
            // up.
            float posX = (rectTransform.rect.width  - width)  / 2;
            float posY = (rectTransform.rect.height - height) / 2;
            rectTransform.localPosition = new Vector3(posX, -posY, 0);
        }

        //【ラベルリスト更新開始：更新中の表示に切替】
        public void UpdatingSceneList()
        {
            isUpdatingLabel = true;
        }

        //【ラベルリスト更新】
        public void UpdateSceneList()
        {
            isUpdatedLabel = true;
        }
        //【ラベルリスト更新中】
        private void DisplayUpdating()
        {
            ClearContents();
            {
                CsContent content = CreateContent();
                content.Size = new Vector2(140, 20);
                content.Text = "Updating ...";
                Contents.Add(content);
            }
            Layout();
        }
        //【ラベルリスト作成】
        private void CreateSceneList()
        {
            //コンテンツを初期化する
            ClearContents();
            // When no script model is loaded, GetSceneList returns without clearing, so the
            // previous labels are listed again.
            GetSceneList();

            //コンテンツを作成する
            foreach (var info in LabelList)
            {
                CsContent content = CreateContent();
                content.Size = new Vector2(140, 20);
                content.Text = info.Key;
                Contents.Add(content);
            }
            Layout();
        }
        //【ラベルリスト取得】
        private void GetSceneList()
        {
            ScriptModel model = develop.CurrentScriptModel;
            if (model == null) { return; }

            LabelManager labelManger = model.LoaderModel.LabelManager;
            // The list is cleared only after a model is found, and it stays empty if the model has
            // no label manager.
            LabelList.Clear();

            if (labelManger != null)
            {
                foreach (var info in labelManger.GetLabels())
                {
                    LabelList[info.Key] = info.Value;
                }
            }
        }
        //【ボタンクリック】
        public override void OnButtonClick(CsContent sender)
        {
            // The "Updating ..." placeholder has no entry in LabelList unless a label has that
            // name, so clicking it does nothing.
            string text = sender.Text;
            if (LabelList.TryGetValue(text, out LabelInfo info))
            {
                develop.CallEventSelectScene(info);
            }
        }
        //【表示切替】
        public void Display()
        {
            // Mouse input is switched together with visibility, so a hidden list takes no clicks.
            if (base.gameObject.activeInHierarchy)
            {
                base.gameObject.SetActive(false);
                this.LayerInput.SetMouseActive(false);
            }
            else
            {
                base.gameObject.SetActive(true);
                this.LayerInput.SetMouseActive(true);
            }
        }

        //【表示切替】
        public void CheckToggleDisplay()
        {
            // The null check allows this to be called before Initialize has created LayerInput.
            if (this.LayerInput != null && this.LayerInput[KeyCode.S].Down())
            {
                Display();
            }
        }

    }
    //================================================

}

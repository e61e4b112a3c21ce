/*
 * Posts a screenshot with a user-edited message to Twitter through the Twity client. Initialize
 * reads the consumer key and secret from the first two parameters, finds the dialog panels and
 * turns off game input. LateUpdate then steps a small state machine: it gets access from a saved
 * twitter.json token or a PIN flow, captures the screen into a sprite in the editor, and on send
 * uploads a JPEG and posts the status. Button handlers and Twity callbacks only change flow or
 * exitCode, and any exitCode other than -1 halts the machine. Exit restores input and cursor state
 * and destroys the capture.
 */
using DalraDor.AddOn;
using DalraDor;
using DalraDor.Config;
using DalraDor.FileUtility;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Text;
using Twity;
using UnityEngine;
using UnityEngine.UI;

namespace DalraDor.AddOn
{
    /// <summary>
    /// Exit codes set here: 0 after the status is posted, 1 when the user cancels or no PIN field
    /// is found, and 2 on any failure or after the error panel is dismissed.
    /// </summary>
    public class TweetDialog : AddOnGameObject
    {
        // 画像
        Texture2D captureTex;
        /// <summary>
        /// Built from captureTex and shown in captureImage; it is replaced on each capture and
        /// destroyed in Exit.
        /// </summary>
        Sprite captureSprite;
        Image captureImage;

        // GameObject
        GameObject EditDialog;
        GameObject InputPin;
        GameObject Error;

        enum Flow
        {
            Wait = 0,
            GetToken,
            GetPin,
            OpenDialog,
            Tweet,
            Error
        }

        /// <summary>
        /// LateUpdate handles each non-Wait state once, then usually parks at Wait until a button
        /// or a callback sets the next state.
        /// </summary>
        Flow flow;

        // フォルダー
        string saveFolder;

        // 引数文字列
        string[] paramString;

        // メッセージ
        string tweetMessage;
        /// <summary>
        /// Filled by the post callbacks and copied into the error panel's text by ErrorMessage.
        /// </summary>
        string errorMessage;

        // カーソル表示判定
        bool enableHideCursor;

        Button tweetButton;

        /// <summary>
        /// Null until it is loaded from twitter.json or built by AccessTokenCallback;
        /// UploadWithMedia reads it.
        /// </summary>
        AccessToken accessToken;

        void Start()
        {
            // Folder where twitter.json is read and written.
            saveFolder = SingletonClass<ConfigData>.Instance.SaveFolder;
        }

        void LateUpdate()
        {
            // Initialize sets -1; once a handler or callback sets 0, 1 or 2, no further state is
            // processed.
            if (exitCode != -1) return;

            switch (flow)
            {
                case Flow.Wait:
                    break;
                case Flow.GetToken:
                    // GetAccessToken picks the next state itself, either GetPin or OpenDialog.
                    GetAccessToken();
                    break;
                case Flow.GetPin:
                    if (EditDialog != null) EditDialog.SetActive(false);
                    if (InputPin != null) InputPin.SetActive(true);
                    if (Error != null) Error.SetActive(false);
                    // Parking at Wait makes the panels switch only once; OnPinOk drives the next
                    // step.
                    flow = Flow.Wait;
                    break;
                case Flow.OpenDialog:
                    if (EditDialog != null) EditDialog.SetActive(true);
                    if (InputPin != null) InputPin.SetActive(false);
                    if (Error != null) Error.SetActive(false);
                    OpenDialog();
                    flow = Flow.Wait;
                    break;
                case Flow.Tweet:
                    if (EditDialog != null) EditDialog.SetActive(false);
                    if (InputPin != null) InputPin.SetActive(false);
                    if (Error != null) Error.SetActive(false);
                    // Tweet only starts coroutines; their callbacks later set exitCode or the
                    // Error state.
                    Tweet();
                    flow = Flow.Wait;
                    break;
                case Flow.Error:
                    if (EditDialog != null) EditDialog.SetActive(false);
                    if (InputPin != null) InputPin.SetActive(false);
                    if (Error != null) Error.SetActive(true);

                    // ErrorMessage moves to Wait itself, or sets exitCode 2 when there is no error
                    // panel.
                    ErrorMessage();
                    break;
            }
        }

        public override void Initialize(string[] param)
        {
            exitCode = -1;
            flow = Flow.GetToken;

            paramString = param;

            // param[0] and param[1] are the consumer key and secret, and entries from index 2 on
            // are appended to the message. With fewer than two entries it returns right after
            // setting state, before any panel lookup.
            if (param.Length < 2) return;

            Oauth.consumerKey = param[0];
            Oauth.consumerSecret = param[1];

            // Matches the canvas reference resolution to the same screen resolution that Capture
            // uses.
            CanvasScaler cs = gameObject.GetComponent<CanvasScaler>();
            if(cs != null)
                cs.referenceResolution = SingletonClass<SystemData>.Instance.ScreenResolution;

            gameObject.SetActive(true);

            var trans = transform.Find("EditDialog");
            if (trans != null)
            {
                EditDialog = trans.gameObject;
                trans = trans.Find("Tweet");
                if(trans != null)
                    tweetButton = trans.gameObject.GetComponent<Button>();
            }

            trans = transform.Find("InputPin");
            if (trans != null)
            {
                InputPin = trans.gameObject;
            }

            trans = transform.Find("ErrorMessage");
            if (trans != null)
            {
                Error = trans.gameObject;
            }

            // All panels start hidden; LateUpdate shows the one that fits each state.
            if (EditDialog != null) EditDialog.SetActive(false);
            if (InputPin != null) InputPin.SetActive(false);
            if (Error != null) Error.SetActive(false);

            // Both clear calls use InputPin and EditDialog, so those children must have been
            // found.
            ClearPin();
            ClearMessage();

            // 画像
            if (captureImage == null && EditDialog != null)
            {
                trans = EditDialog.transform.Find("ImageCapture");
                if (trans != null)
                    captureImage = trans.gameObject.GetComponent<Image>();
            }

            // Game input is off while the dialog is open. The current hide-cursor setting is saved
            // so Exit can restore it, then the cursor is shown.
            SingletonMonoBehaviour<Cs2InputManager>.Instance.Enable(false);

            enableHideCursor = SingletonMonoBehaviour<Cs2InputManager>.Instance.IsEnableHideCursor();
            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableHideCursor(false);
        }

        public override void Exit()
        {
            SingletonMonoBehaviour<Cs2InputManager>.Instance.Enable(true);
            SingletonMonoBehaviour<Cs2InputManager>.Instance.EnableHideCursor(enableHideCursor);

            // Resets state so the next Initialize starts fresh. The texture and sprite made at
            // runtime are destroyed so repeated sessions do not keep them.
            exitCode = -1;
            flow = Flow.Wait;
            gameObject.SetActive(false);

            if (captureTex != null)
            {
                UnityEngine.Object.Destroy(captureTex);
                captureTex = null;
            }

            if (captureSprite != null)
            {
                UnityEngine.Object.Destroy(captureSprite);
                captureSprite = null;
            }
        }

        //--------------------------------------------------
        //-- ボタンを押したときの動作
        //--------------------------------------------------
        // 送信ボタン
        public void OnTweet()
        {
            // Takes effect on the next LateUpdate, which hides the editor before sending.
            flow = Flow.Tweet;
        }
        // キャンセル
        public void OnCancel()
        {
            exitCode = 1;
        }
        // PIN OK
        public void OnPinOk()
        {
            // A null pin means the EditPin field or its InputField was not found, and this is
            // treated as a cancel.
            string pin = GetPin();
            if (pin == null)
            {
                exitCode = 1;
                return;
            }

            // Exchanges the PIN for an access token; AccessTokenCallback continues the flow.
            GenerateAccessToken(pin);
        }
        // PIN キャンセル
        public void OnPinCancel()
        {
            exitCode = 1;
        }
        // Error OK
        public void OnErrorOK()
        {
            if (Error != null) Error.SetActive(false);
            exitCode = 2;
        }

        //--------------------------------------------------
        //-- 処理
        //--------------------------------------------------

        void OpenDialog()
        {
            // Capture must run first, because CreateSprite wraps the new captureTex.
            Capture();
            CreateSprite(captureTex);

            if (captureImage != null)
            {
                captureImage.sprite = captureSprite;
            }

            // Shows the first remaining-character count and button state, which already include
            // the appended parameters.
            ValueChangeCheck();
        }

        void Capture()
        {
            // Destroys the previous capture so repeated openings do not keep old textures.
            if(captureTex != null)
            {
                UnityEngine.Object.Destroy(captureTex);
                captureTex = null;
            }

            RenderTexture rt;
            Vector2 r = SingletonClass<SystemData>.Instance.ScreenResolution;

            // テクスチャーサイズを2の倍数にする。
            int w = 1;
            // Finds the smallest power of two not below each screen side: width 1920 gives 2048,
            // and height 1080 also gives 2048.
            for (; w < (int)r.x; w <<= 1) ;
            int h = 1;
            for (; h < (int)r.y; h <<= 1) ;

            // 大きい方にあわせる。
            if (w >= h) h = w;
            else w = h;

            // The texture is a square whose side is the larger power, so 1920x1080 becomes
            // 2048x2048. Orthographic size is half the view height in world units, so ss = 1024
            // covers 2048 units vertically, and aspect 1 keeps the view square.
            int ss = h / 2;

            rt = new RenderTexture(w, h, 16, RenderTextureFormat.ARGB32);

            Camera cameraMain = Camera.main;

            GameObject temporaryObj = new GameObject("RenderCamera");
            Camera render = temporaryObj.AddComponent<Camera>();
            // The temporary camera copies the main camera's settings, then overrides size, aspect,
            // viewport, clear colour and clip planes and renders once into rt.
            render.CopyFrom(cameraMain);
            render.enabled = true;
            render.orthographicSize = ss;
            render.aspect = 1.0f;
            render.rect = new Rect(0, 0, 1, 1);

            render.clearFlags = CameraClearFlags.SolidColor;
            render.backgroundColor = new Color(0f, 0f, 0f, 1f);
            render.nearClipPlane = -10;
            render.farClipPlane = 10000;
            render.targetTexture = rt;
            render.Render();
            render.enabled = false;

            // Removed right after its single render.
            UnityEngine.Object.Destroy(temporaryObj);

            RenderTexture.active = rt;
            captureTex = new Texture2D((int)r.x, (int)r.y, TextureFormat.ARGB32, false);

            // Reads the screen-sized centre of the square render: for 1920x1080 inside 2048x2048
            // the rect starts at (64, 484).
            Rect rect = new Rect((w - r.x) / 2, (h - r.y) / 2, r.x, r.y);
            captureTex.ReadPixels(rect, 0, 0);

            // Apply uploads the read pixels to the GPU so the sprite can show them.
            captureTex.Apply();

            RenderTexture.active = null;
            // Unbinds and frees the temporary render texture; only captureTex remains.
            rt.Release();
            UnityEngine.Object.Destroy(rt);
        }

        void CreateSprite(Texture2D tex2D)
        {
            if (captureSprite != null)
            {
                UnityEngine.Object.Destroy(captureSprite);
                captureSprite = null;
            }
            // Pivot at the centre, one pixel per unit, covering the whole texture.
            captureSprite = Sprite.Create(tex2D, new Rect(0.0f, 0.0f, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f), 1.0f);
        }

        //--------------------------------------------------
        //-- アクセストークン
        //--------------------------------------------------
        void GetAccessToken()
        {
            if (accessToken == null)
            {
                // A token cached by an earlier session skips the PIN step.
                var path = saveFolder + "/twitter.json";
                if (System.IO.File.Exists(path))
                {
                    var json = System.IO.File.ReadAllText(path);
                    accessToken = JsonUtility.FromJson<AccessToken>(json);
                }
            }

            if (accessToken == null)
            {
                // GetPin is set before the request starts, so the PIN panel appears on the next
                // LateUpdate while the request runs; RequestCallback then opens the authorize
                // page.
                flow = Flow.GetPin;

                StartCoroutine(Client.GenerateRequestToken(this.RequestCallback));
            }
            else
            {
                flow = Flow.OpenDialog; ;
            }
        }

        void SaveAccessToken()
        {
            if (accessToken == null) return;

            var json = JsonUtility.ToJson(accessToken);
            // Overwrites twitter.json so later sessions reuse the token.
            System.IO.File.WriteAllText(saveFolder + "/twitter.json", json);
        }

        /// <summary>
        /// PIN取得
        /// </summary>
        string GetPin()
        {
            string pin = null;

            // InputPin must be set. Returns null only when EditPin or its InputField is missing;
            // otherwise returns the field text, which may be empty.
            var tran = InputPin.transform.Find("EditPin");
            if (tran != null)
            {
                var input = tran.gameObject.GetComponent<InputField>();
                if (input != null)
                {
                    pin = input.text;
                }
            }

            return pin;
        }

        /// <summary>
        /// PINクリア
        /// </summary>
        void ClearPin()
        {
            var tran = InputPin.transform.Find("EditPin");
            if (tran != null)
            {
                var input = tran.gameObject.GetComponent<InputField>();
                if (input != null)
                {
                    input.text = "";
                }
            }

        }

        //--------------------------------------------------
        //-- メッセージ関係
        //--------------------------------------------------

        /// <summary>
        /// 編集メッセージ取得
        /// </summary>
        string GetMessage()
        {
            string meaasge = null;

            // EditDialog must be set. Returns null when Message or its InputField is missing, and
            // Tweet turns that into exitCode 2.
            var tran = EditDialog.transform.Find("Message");
            if (tran != null)
            {
                var input = tran.gameObject.GetComponent<InputField>();
                if (input != null)
                {
                    meaasge = input.text;
                }
            }

            return meaasge;
        }

        /// <summary>
        /// 編集メッセージクリア
        /// </summary>
        void ClearMessage()
        {
            var tran = EditDialog.transform.Find("Message");
            if (tran != null)
            {
                var input = tran.gameObject.GetComponent<InputField>();
                if (input != null)
                {
                    input.text = "";
                }
            }
        }

        /// <summary>
        /// メッセージに引数文字列を足す
        /// </summary>
        string ApendMessage(string org)
        {
            string m = org;
            // Starts at 2 to skip the consumer key and secret, and adds each non-empty escaped
            // entry after a space. "hi" with extra entries "#tag" and "" gives "hi #tag". A null
            // org gives " #tag", because string concatenation treats null as empty.
            for (int i = 2; i < paramString.Length; i++)
            {
                string es = Escape(paramString[i]);
                if (!string.IsNullOrEmpty(es))
                {
                    m += " " + es;
                }
            }

            return m;
        }

        /// <summary>
        /// 全角文字かどうか
        /// </summary>
        bool IsWideChar(string str, int idx)
        {
            // Code page 932 is Shift_JIS; a character that encodes to more than one byte counts as
            // wide. If the provider returns no encoding, every character counts as narrow.
            var sjis = CodePagesEncodingProvider.Instance.GetEncoding(932);
            if (null == sjis) return false;

            var c = str.Substring(idx, 1);

            if (sjis.GetBytes(c).Length <= 1) return false;

            return true;
        }

        /// <summary>
        /// URLかチェック
        /// </summary>
        int IsUrl(string mes, int idx)
        {
            // Match searches from idx onward. A URL counts only if it starts exactly at idx, and
            // its length is returned so the caller can skip past it.
            var m = regex.Match(mes, idx);
            if (m.Index == idx) return m.Length;

            return 0;
        }

        /// <summary>
        /// 文字残り計算
        /// </summary>
        int GetRemain()
        {
            string mes = GetMessage();
            mes = ApendMessage(mes);

            int count = 0;
            for (int i = 0; i < mes.Length; i++)
            {
                int url = IsUrl(mes, i);
                if (url > 0)
                {
                    // URLはすべて23文字に短縮される
                    count += 24;

                    // 次の位置へ
                    i += url - 1;
                }
                else if (IsWideChar(mes, i))
                {
                    // 全角文字は2
                    count += 2;
                }
                else
                {
                    // 半角文字は1
                    count++;
                }
            }

            // 280 is the limit; a negative result means the text is too long.
            return 280 - count;
        }

        /// <summary>
        /// 値を変更したときの処理
        /// </summary>
        public void ValueChangeCheck()
        {
            // EditDialog must be set. The send button is disabled only when remain is below 0, so
            // a count of exactly 280 still allows sending.
            var tran = EditDialog.transform.Find("Remain");
            if (tran != null)
            {
                var text = tran.gameObject.GetComponent<UnityEngine.UI.Text>();
                if (text != null)
                {
                    int remain = GetRemain();
                    text.text = string.Format("残り {0} 文字", remain);

                    if (tweetButton != null)
                    {
                        if (remain < 0)
                        {
                            tweetButton.interactable = false;
                        }
                        else
                        {
                            tweetButton.interactable = true;
                        }
                    }
                }
            }
        }


        //--------------------------------------------------
        string Escape(string org)
        {
            return org.Replace("\\/", "/");
        }

        /// <summary>
        /// ツイート
        /// </summary>
        bool Tweet()
        {
            // Null only when the Message field is missing.
            string mes = GetMessage();
            if(mes == null)
            {
                exitCode = 2;
                return false;
            }

            // Stored for MediaUploadCallback, which posts it once the image upload succeeds.
            tweetMessage = ApendMessage(mes);

            byte[] jpgData = null;
            if(captureTex!=null)
            {
                // The JPEG of the captured screen is sent as base64 media data.
                jpgData = captureTex.EncodeToJPG();
            }

            UploadWithMedia(jpgData);

            return true;
        }

        void ErrorMessage()
        {
            // With no error panel there is nothing to show, so the session ends as failed.
            if(Error == null)
            {
                exitCode = 2;
                flow = Flow.Wait;
                return;
            }

            var tran = Error.transform.Find("ErrorText");
            if (tran != null)
            {
                var text = tran.gameObject.GetComponent<UnityEngine.UI.Text>();
                if (text != null)
                {
                    text.text = errorMessage;
                }
            }

            flow = Flow.Wait;
        }

        void RequestCallback(bool success)
        {
            // Failure ends the session with code 2. On success the authorize page opens in the
            // browser so the user can get the PIN to type into InputPin.
            if(!success)
            {
                exitCode = 2;
                return;
            }

            Application.OpenURL(Oauth.authorizeURL);
        }

        //--------------------------------------------------
        // アクセストークン
        //--------------------------------------------------
        public class AccessToken : ISerializationCallbackReceiver
        {
            /// <summary>
            /// SaveAccessToken writes these two fields to twitter.json and GetAccessToken reads
            /// them back; the serialization callbacks do nothing.
            /// </summary>
            [SerializeField]
            public string accessToken;
            public string accessTokenSecret;

            public void OnBeforeSerialize()
            {
            }

            public void OnAfterDeserialize()
            {
            }
        }

        void GenerateAccessToken(string pin)
        {
            StartCoroutine(Client.GenerateAccessToken(pin, this.AccessTokenCallback));
        }

        void AccessTokenCallback(bool success)
        {
            if (!success)
            {
                exitCode = 2;
                return;
            }
            // Copies Twity's static token values into the cached object, saves them to disk and
            // moves on to the editor.
            if (accessToken == null)
                accessToken = new AccessToken();
            accessToken.accessToken = Oauth.accessToken;
            accessToken.accessTokenSecret = Oauth.accessTokenSecret;
            SaveAccessToken();

            flow = Flow.OpenDialog;
        }

        //--------------------------------------------------
        // ツイート
        //--------------------------------------------------
        void UploadWithMedia(byte[] data)
        {
            string base64Str = System.Convert.ToBase64String(data);
            // Loads the cached token into Twity's static OAuth state before posting. The upload
            // must succeed before the status is sent.
            Oauth.accessToken = accessToken.accessToken;
            Oauth.accessTokenSecret = accessToken.accessTokenSecret;

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["media_data"] = base64Str;

            StartCoroutine(Client.Post("media/upload", parameters, this.MediaUploadCallback));
        }

        void MediaUploadCallback(bool success, string response)
        {
            if (success)
            {
                // The media id returned by the upload links the picture to the status posted next.
                Twity.DataModels.Core.UploadMedia media = JsonUtility.FromJson<Twity.DataModels.Core.UploadMedia>(response);
                
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["media_ids"] = media.media_id.ToString();
                parameters["status"] = tweetMessage;
                StartCoroutine(Client.Post("statuses/update", parameters, this.StatusesUpdateCallback));
            }
            else
            {
                Debug.Log(response);

                flow = Flow.Error;

                // Error bodies are parsed as an errors list, and each entry becomes a "code : N"
                // line followed by its message. If parsing gives null, the raw response is shown
                // instead.
                TweetErrors errors = JsonUtility.FromJson<TweetErrors>(response);
                if (errors == null)
                {
                    errorMessage = response;
                }
                else
                {
                    errorMessage = "";
                    foreach(var e in errors.errors)
                    {
                        errorMessage += string.Format("code : {0}\n", e.code);
                        errorMessage += e.message + "\n";
                    }
                }
            }
        }

        void StatusesUpdateCallback(bool success, string response)
        {
            if (success)
            {
                exitCode = 0;
                // Code 0 marks success, and Wait leaves the machine idle.
                flow = Flow.Wait;
            }
            else
            {
                Debug.Log(response);
                errorMessage = response;
                flow = Flow.Error;
            }
        }

        /// <summary>
        /// Matches http or https, one or more dot-ended host labels of word characters or hyphens,
        /// a last label, and an optional path that starts with "/". IsUrl uses it only to count
        /// length.
        /// </summary>
        Regex regex = new Regex(@"http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?");

        /// <summary>
        /// エラー保持クラス
        /// </summary>
        [System.Serializable]
        public class TweetError
        {
            /// <summary>
            /// Shape of one entry in an error body, read by MediaUploadCallback through
            /// JsonUtility.
            /// </summary>
            [SerializeField]
            public int code;

            public string message;
        }
        [System.Serializable]
        public class TweetErrors
        {
            /// <summary>
            /// The field name errors matches the JSON key that holds the list.
            /// </summary>
            [SerializeField]
            public List<TweetError> errors;
        }
    } // TweetDialog
} // DalraDor

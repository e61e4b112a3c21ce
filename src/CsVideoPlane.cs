/*
 * Wraps a video clip as a layer plane. The constructor builds a root GameObject carrying a
 * PlaneBaseGameObject, plus a separate GameObject carrying a PlaneVideoGameObject. Every playback
 * call records its argument in a property before forwarding it to the video component.
 * UpdateStatus copies the plane's visual status onto the base transform and the video object each
 * time it runs, while TemporaryHide overrides display without changing that status. Saving writes
 * the recorded file name, play count, play flag and volume; loading restores only those fields,
 * and OnAfterLoad then replays them through ReadVideo, SetVolume and PlayVideo or StopVideo once
 * the GameObjects exist.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DalraDor
{
    // ビデオプレーン
    public class CsVideoPlane : CsPlaneBase
    {
        //--------------------------------------------------------------
        // Getter/Setter

        public string            FileName            { get; private set; }
        public PlaneVideoGameObject PlaneVideoGameObject { get; private set; }
        /// <summary>
        /// Evaluates to null whenever PlaneVideoGameObject is null, because of the null-conditional
        /// access.
        /// </summary>
        public UnityEngine.Video.VideoPlayer VideoPlayer => PlaneVideoGameObject?.VideoPlayer;
        public int               PlayCount           { get; private set; }              // 再生回数
        /// <summary>
        /// Starts at 1, so a plane whose volume is never set saves and restores 1.
        /// </summary>
        public float Volume { get; private set; } = 1.0f;
        // 再生フラグ
        public bool isPlay;

        //--------------------------------------------------------------

        public CsVideoPlane()
        {
            LayerType = LayerType.VideoPlane;
            LayerId = new CsLayerId(this, -1);

            // Initialize runs inside the constructor, so PlaneBaseGameObject and
            // PlaneVideoGameObject are set as soon as construction returns.
            Initialize();
        }

        /// <summary>
        /// Tears down in the reverse order of Initialize: the video component, then the base
        /// component, then the root GameObject. BaseGameObject is also set to null, because
        /// UpdateStatus and TemporaryHide test it against null to tell a disposed plane from a live
        /// one.
        /// </summary>
        public override void Dispose()
        {
            if (PlaneVideoGameObject != null) PlaneVideoGameObject.Dispose();
            if (PlaneBaseGameObject != null) PlaneBaseGameObject.Dispose();
            if (BaseGameObject != null)
            {
                UnityEngine.Object.Destroy(BaseGameObject);
                BaseGameObject = null;
            }
            base.Dispose();
        }

        private void Initialize()
        {
            BaseGameObject = new UnityEngine.GameObject();
            BaseGameObject.name = "VideoPlane";

            PlaneBaseGameObject = BaseGameObject.AddComponent<PlaneBaseGameObject>();
            PlaneBaseGameObject.Initialize(this);
            // The video GameObject is created here without a parent and is not made a child of
            // BaseGameObject in this method.
            var obj = new UnityEngine.GameObject();
            PlaneVideoGameObject = obj.AddComponent<PlaneVideoGameObject>();
            PlaneVideoGameObject.Initialize(this);
        }

        /// <summary>
        /// 自身が持つデータから親子関係を再設定する
        /// </summary>
        /// <param name="parentLayer"></param>
        protected override void OnChangeParent(CsLayerBase parentLayer)
        {
            // Runs after the base call so that SetHierarchy reads ParentLayer as the base handling
            // left it when it reattaches the base GameObject.
            base.OnChangeParent(parentLayer);

            PlaneBaseGameObject.SetHierarchy();
        }

        //----------------------------------------------------------


        // 保存キー
        const string strFileName     = "fileName";
        const string strPlayCount    = "playCount";
        const string strIsPlay       = "isPlay";
        const string strVolume       = "volume";

        //----------------------------------------------------------

        //===============================================
        // ビデオ再生関連

        // 動画ロード
        public bool ReadVideo(string fileName)
        {
            FileName = fileName;        // 記録
            // FileName is recorded even when no video component exists or loading fails, so a
            // later save still keeps the requested name. The result is false when there is no
            // component.
            return PlaneVideoGameObject?.ReadVideo(fileName) ?? false;
        }

        // 準備完了チェック
        public bool IsPrepared()
        {
            // With no video component this reports true, treating a missing player as prepared.
            return PlaneVideoGameObject?.IsPrepared() ?? true;
        }

        /// <summary>
        /// ビデオサイズを返す
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector2 GetVideoSize()
        {
            if(PlaneVideoGameObject == null) return UnityEngine.Vector2.zero;

            return PlaneVideoGameObject.GetVideoSize();
        }

        /// <summary>
        /// 動画再生
        /// </summary>
        /// <param name="playCount"></param>
        public void PlayVideo(int playCount = 1)
        {
            // Count and flag are recorded even when the component is missing, so the saved state
            // reflects the request rather than actual playback.
            PlayCount = playCount; // 再生回数の記録
            PlaneVideoGameObject?.PlayVideo(playCount);
            isPlay = true;         // 再生フラグの記録
        }

        /// <summary>
        /// 動画停止
        /// </summary>
        public void StopVideo()
        {
            PlaneVideoGameObject?.StopVideo();
            isPlay = false;         // 再生フラグの記録
        }

        // 音量設定
        public void SetVolume(float vol)
        {
            // Volume is recorded here, so OnSaveData writes the value set through this method.
            Volume = vol;               // 音量の記録
            PlaneVideoGameObject?.SetVolume(vol);
        }

        /// <summary>
        /// 動画が最後まで再生されていればtrue
        /// </summary>
        /// <returns></returns>
        public bool IsPlayAll()
        {
            // Also true with no component, so a missing player counts as finished.
            return PlaneVideoGameObject?.IsPlayAll() ?? true;
        }

        //===============================================
        // 「plane」コマンド処理

        public override bool SetMotion(string[] param)
        {
            // Parsing of the plane command parameters is handed to MotionPlayer, which works on
            // VisualStatusSet.
            return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
        }

        //===============================================
        // 各描画情報、更新が必要

        /// <summary>
        /// 各機能における状況の更新
        /// </summary>
        public override void UpdateStatus()
        {
            var visualStatus = Status as global::DalraDor.Status.PlaneVisualStatus;

            var planeBaseTransform     = PlaneBaseGameObject.transform;
            var planeVideoTransform      = PlaneVideoGameObject.transform;

            var resolutionOffset = (UnityEngine.Vector3)SingletonClass<SystemData>.Instance.ResolutionOffset;
            // Final local position is the FlipY of Position plus the FlipY of Shift plus the
            // system resolution offset. Rotation and scale are copied straight across.
            planeBaseTransform.localPosition     = visualStatus.Position.FlipY() + visualStatus.Shift.FlipY() + resolutionOffset;
            planeBaseTransform.localRotation  = visualStatus.Quaternion;
            planeBaseTransform.localScale      = visualStatus.Scale;
            // Color is pushed to the video component only when VisualStatusSet reports a color
            // update, not on every call.
            if (VisualStatusSet.GetUpdateColor(out UnityEngine.Color32 color))
            {
                PlaneVideoGameObject?.SetColor(color);
            }

            // The video object is offset by the negation of the flipped anchor.
            planeVideoTransform.localPosition = -visualStatus.Anchor.FlipY();
            // Nullは静的画像枚数などで空っぽになっている時に現れるフレーム
            // 背景用プレーンで「plane -100,-visual」が指定されているため、処理が通った際は破棄済みのプレーンが操作される
            // PlaneBaseGameObjectは破棄していない(破棄しているの分かりやすいので変数の破棄はしてない)のでそれを破棄していると判定する
            if (BaseGameObject != null)
            {
                // temporaryHide takes precedence over the status display flag; otherwise
                // GetUpdateDisplay supplies the visibility.
                if (temporaryHide)
                {
                    PlaneVideoGameObject?.SetDisplay(false);
                }
                else
                { 
                    GetUpdateDisplay(out var enable);
                    PlaneVideoGameObject?.SetDisplay(enable);
                }
            }

            // VisualStatusSet.Update runs only after the color and display queries above have read
            // from it.
            VisualStatusSet.Update();

            // 基本汎用ステータスの処理後
            IsFirstVisualStatus = false;
        }

        /// <summary>
        /// Unhiding shows the video at once without consulting the status display flag; that flag
        /// is applied again on the next UpdateStatus. Hiding is skipped once BaseGameObject has
        /// been set to null.
        /// </summary>
        public override void TemporaryHide(bool hide)
        {
            temporaryHide = hide;
            if (!hide)
            {
                PlaneVideoGameObject?.SetDisplay(true);
            }
            else
            {
                if (BaseGameObject != null)
                {
                    PlaneVideoGameObject?.SetDisplay(false);
                }
            }
        }

        /// <summary>
        /// Runs the base handling first, then forwards the same mode to the video component when
        /// one exists.
        /// </summary>
        public override void SetBlendMode(BlendMode mode)
        {
            base.SetBlendMode(mode);
            if (PlaneVideoGameObject != null)
            {
                PlaneVideoGameObject.SetBlendMode(mode);
            }
        }

        /// <summary>
        /// The name argument is not passed on; the base component rebuilds its name from the
        /// owner's KeyName.
        /// </summary>
        protected override void UpdateObjectName(string name)
        {
            PlaneBaseGameObject?.SetName();
            PlaneVideoGameObject?.SetName();
        }

        //===============================================
        // Save/Load

        // 保存
        public override void OnSaveData(global::DalraDor.File.SaveBuffer saveBuffer)
        {
            // Base fields are written first. The four keys below must stay in step with
            // OnLoadData, OnDebugData and GetSavePackKeys.
            base.OnSaveData(saveBuffer);

            saveBuffer.SetString (strFileName,     FileName  );
            saveBuffer.SetInt   (strPlayCount,    PlayCount );
            saveBuffer.SetBool  (strIsPlay,       isPlay    );
            saveBuffer.SetFloat(strVolume,   Volume   );
        }

        // 読込
        public override bool OnLoadData(global::DalraDor.File.SaveBuffer saveBuffer)
        {
            // Only the fields are restored here; applying them to the player is left to
            // OnAfterLoad, which runs after the GameObjects are built.
            var first = base.OnLoadData(saveBuffer);

            FileName = saveBuffer.GetString(strFileName);
            PlayCount = saveBuffer.GetInt(strPlayCount);
            isPlay = saveBuffer.GetBool(strIsPlay);
            Volume = saveBuffer.GetFloat(strVolume);

            return first;
        }

        // デバッグ用に変数の中身をテキストで出力する
        public override void OnDebugData(global::DalraDor.File.SaveBuffer saveBuffer, global::DalraDor.File.SaveDebugText text)
        {
            base.OnDebugData(saveBuffer, text);
            
            var visualStatus = newVisualStatus;

            // 独自の項目
            text.Add("[VideoPlaneParam]");
            // Values are read back from the buffer rather than from the fields, so the text shows
            // what was saved.
            text.Add($"{strFileName} : {saveBuffer.GetString(strFileName)}");
            text.Add($"{strPlayCount} : {saveBuffer.GetInt(strPlayCount).ToString()}");
            text.Add($"{strIsPlay} : {saveBuffer.GetBool(strIsPlay).ToString()}");
            text.Add($"{strVolume} : {saveBuffer.GetFloat(strVolume).ToString()}");
        }

        /// <summary>
        /// 保存キーの一覧を返す
        /// </summary>
        public override System.Collections.Generic.List<string> GetSavePackKeys()
        {
            // Appends the four video keys after the base list, so a key added to OnSaveData also
            // needs adding here.
            var list = base.GetSavePackKeys();
            list.AddRange(new[]{
            strFileName, 
            strPlayCount, 
            strIsPlay, 
            strVolume, 
            });

            return list;
        }

        /// <summary>
        /// GameObject構築後の初期設定
        /// </summary>
        public override bool OnAfterLoad()
        {
            var first = base.OnAfterLoad();

            // ReadVideo comes first so that SetVolume and the play or stop call act on the loaded
            // clip.
            ReadVideo(FileName);
            SetVolume(Volume);
            // Playback resumes with the saved count only when isPlay was saved true and PlayCount
            // is not 1. Every other case, including PlayCount 1, calls StopVideo, which also
            // clears isPlay.
            if (isPlay && PlayCount != 1)
            {
                PlayVideo(PlayCount);
            }
            else
            {
                StopVideo();
            }

            return first;
        }
    }
}

/*
 * Shared base for plane layers. It gives each plane a PlaneVisualStatusSet, routes motion commands
 * into that set, keeps the blend mode and mask name, and saves the blend mode. Subclasses create
 * the Unity objects and override SetBlendMode, SetMask and UpdateObjectName. OnAfterLoad calls the
 * virtual SetBlendMode, so a loaded mode reaches a subclass's render objects.
 */
#nullable enable
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// プレーンベースロジッククラス
    /// </summary>
    public class CsPlaneBase : CsLayerBase, IKeyName
    {
        public enum BlendMode //プレーンの描画モード
        {
            Normal,
            Add1,   //加算式1
            Add2,   //加算式2
            Multiple,   //乗算
            Inversion,  //反転
            Double,
        }
        /// <summary>
        /// Set by SetBlendMode and saved as its int value.
        /// </summary>
        protected BlendMode blendMode;

        protected string maskTextureName;

        public PlaneBaseGameObject PlaneBaseGameObject { get; protected set; }
        /// <summary>
        /// When true, the subclasses' UpdatePosition2d subtracts half the screen resolution from
        /// the position.
        /// </summary>
        public bool enableCorrectPosition = true;

        private string relativeStatusName = "";

        public CsPlaneBase()
           : base()
        {
            LayerType = LayerType.PlaneBase;
            // Replaces the status set with a plane status set, which the motion calls below
            // operate on.
            VisualStatusSet = new Status.PlaneVisualStatusSet();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        //デストラクタ
        ~CsPlaneBase()
        {
            Dispose();
        }

        /// <summary>
        /// キー名を更新
        /// </summary>
        /// <param name="keyName">キー名</param>
        public void UpdateKeyName(string keyName)
        {
            // Key name, layer name, object names and status set name are all taken from the one
            // key name.
            KeyName = keyName;
            LayerName = keyName;

            UpdateObjectName(KeyName);

            VisualStatusSet.Name = keyName;
        }

        //名前の更新
        protected virtual void UpdateObjectName(string name)
        {
        }

        public override bool SetMotion(string[] param)
        {
            return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
        }

        /// <summary>
        /// 最初にモーションをセット
        /// </summary>
        /// <param name="param">モーションパラメータ</param>
        /// <returns>モーションをセットしたらtrue</returns>
        public override bool InsertTopMotion(string[] param)
        {
            return MotionPlayer.InsertTopPlaneMotion(VisualStatusSet, param); ;
        }

        public override void InsertMotionList(List<Motion.CsMotion> list)
        {
            foreach (var motion in list)
            {
                // Each motion is retargeted to this plane's status set before the base class
                // inserts the list.
                motion.ChangeTargetStatus(VisualStatusSet);
            }

            base.InsertMotionList(list);
        }

        /// <summary>
        /// プレーンのクリア
        /// </summary>
        public virtual void ClearPlane()
        {
            // Motion is cleared before status.
            ClearMotion();
            ClearStatus();
        }

        /// <summary>
        /// ステータスをセット
        /// </summary>
        public void CopyStatus(CsPlaneBase src)
        {
            // Copies both the visual status and the motion player from src into this plane.
            VisualStatusSet.Copy(src.VisualStatusSet);
            MotionPlayer.Copy(src.MotionPlayer);
        }

        public void MakeLayerId()
        {
            // Creates an id only if none exists; CsPlane and CsRenderTexturePlane already create
            // one in their constructors.
            if (LayerId == null)
            {
                LayerId = new CsLayerId(this);
            }
        }

        /// <summary>
        /// ブレンドモードを設定
        /// </summary>
        /// <param name="mode">ブレンドモード</param>
        public virtual void SetBlendMode(BlendMode mode)
        {
            blendMode = mode;
        }

        /// <summary>
        /// マスクを設定
        /// </summary>
        public virtual void SetMask(string maskName)
        {
            maskTextureName = maskName;
        }

        #region セーブ、ロード、デバッグ

        const string strBlendMode = "blendMode";

        /// <summary>
        /// データのセーブ
        /// </summary>
        /// <param name="saveBuffer">セーブバッファ</param>
        public override void OnSaveData(File.SaveBuffer saveBuffer)
        {
            base.OnSaveData(saveBuffer);
            saveBuffer.SetInt(strBlendMode, (int)blendMode);
        }
        /// <summary>
        /// データをロードを要求【読み込みは行われません】
        /// </summary>
        /// <param name="saveBuffer">セーブバッファ</param>
        public override bool OnLoadData(File.SaveBuffer saveBuffer)
        {
            var hasData = base.OnLoadData(saveBuffer);
            // Read back as an int and cast; the mode is applied to objects later, in OnAfterLoad.
            blendMode = (BlendMode)saveBuffer.GetInt(strBlendMode);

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

            text.Add("[CsPlaneBase]");
            text.Add($"{strBlendMode} : {saveBuffer.GetInt(strBlendMode)}");
        }

        public override List<string> GetSavePackKeys()
        {
            var list = base.GetSavePackKeys();
            // Keeps the pack key list in step with the key written by OnSaveData.
            list.Add(strBlendMode);

            return list;
        }

        public override bool OnAfterLoad()
        {
            var result = base.OnAfterLoad();
            // This is a virtual call, so a subclass applies the loaded mode to its own objects.
            SetBlendMode(blendMode);

            return result;
        }

        #endregion
    }
}

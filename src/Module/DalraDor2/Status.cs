using UnityEngine;
using DalraDor.Controller;
using DalraDor.Sound;
using DalraDor.ScriptModels;
using DalraDor.Module.FeScript;

namespace DalraDor.Module.DalraDor2
{
    /// <summary>
    /// 脱出状態を管理するクラス
    /// </summary>
    public class ExitStatus
    {
        /// <summary>
        /// 脱出状態列挙
        /// </summary>
        public enum StatusType
        {
            /// <summary>
            /// IDLE
            /// </summary>
            None,

            /// <summary>
            /// OSAWARIのため、画面を黒くします
            /// </summary>
            NothingScene,
        };

        /// <summary>
        /// Can only be changed through Set, Clear or the constructors.
        /// </summary>
        public StatusType Status { get; private set; }
        
        public bool IsNone { get { return Status == StatusType.None; } }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExitStatus()
        {
            Clear();
        }

        /// <summary>
        /// Unlike the default constructor, this one does not call Clear and starts in the given
        /// state.
        /// </summary>
        public ExitStatus(StatusType type)
        {
            Status = type;
        }

        /// <summary>
        /// クリア(IDLE設定)
        /// </summary>
        public void Clear()
        {
            Status = StatusType.None;
        }

        /// <summary>
        /// 脱出状態設定
        /// </summary>
        /// <param name="type">脱出状態</param>
        public void Set(StatusType type)
        {
            Status = type;
        }

        /// <summary>
        /// Derived classes override CopyMember to copy their own fields; Clone itself always builds
        /// a base ExitStatus, so an override of Clone is needed to keep the derived type.
        /// </summary>
        public virtual ExitStatus Clone()
        {
            var status = new ExitStatus();
            status.CopyMember(this);
            return status;
        }

        protected virtual void CopyMember(ExitStatus src)
        {
            Status = src.Status;
        }
    };

    /// <summary>
    /// 描画モードを管理するクラス
    /// </summary>
    public class GlobalMode
    {
        /// <summary>
        /// 描画モード列挙
        /// </summary>
        public enum StatusType
        {
            /// <summary>
            /// 通常
            /// </summary>
            Normal,
            /// <summary>
            /// ウェイト中
            /// </summary>
            Wait,
            /// <summary>
            /// ジャンプ中
            /// </summary>
            Jump,
            /// <summary>
            /// 選択肢表示中
            /// </summary>
            Select,
            /// <summary>
            /// 履歴表示中
            /// </summary>
            History,
            /// <summary>
            /// ロード中
            /// </summary>
            Load,
            /// <summary>
            /// ロードセーブ中
            /// </summary>
            SaveLoad,
            /// <summary>
            /// ムービー中
            /// </summary>
            Movie,
            /// <summary>
            /// クイックセーブ中
            /// </summary>
            QuickSave,
            /// <summary>
            /// FES処理中
            /// </summary>
            Fes,
            /// <summary>
            /// 特殊選択肢表示中
            /// </summary>
            Select2,
            /// <summary>
            /// メッセージウィンドウ変更中
            /// </summary>
            ChangeMessageWindow,
            /// <summary>
            /// メッセージウィンドウフェード中
            /// </summary>
            FadeMessageWindow,
            /// <summary>
            /// コンフィグ中
            /// </summary>
            Config,
            /// <summary>
            /// FEX選択中
            /// </summary>
            FexSelect,
            /// <summary>
            /// FEXINFO
            /// </summary>
            FexInfo,
            /// <summary>
            /// FEX終了中
            /// </summary>
            FexEnd,
            /// <summary>
            /// ポーズ中
            /// </summary>
            Pause,
            /// <summary>
            /// FES表示中
            /// </summary>
            FesSelect,
            /// <summary>
            /// エクステンドボタン中
            /// </summary>
            ExtendButton,
            /// <summary>
            /// ログ復帰中
            /// </summary>
            LogReturn,

            /// <summary>
            /// JavaScript呼び出し中
            /// </summary>
            JavaScript,

            /// <summary>
            /// Extend Osawari表示中
            /// </summary>
            ExtendOsawari,

            /// <summary>
            /// エモーション表示中
            /// </summary>
            EmotionPosition,
        };

        /// <summary>
        /// 親クラスの保持
        /// </summary>
        private ModuleDalraDor2 cs2 = null;

        /// <summary>
        /// メインステータスか
        /// </summary>
        private bool IsMain = true;

        /// <summary>
        /// ステータス
        /// </summary>
        public StatusType Status { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner">親クラス</param>
        /// <param name="isMain">メインステータスか</param>
        public GlobalMode(ModuleDalraDor2 owner, bool isMain)
        {
            // The owner and the main flag are stored but not read by this class; Copy and Set
            // change only Status.
            cs2 = owner;
            IsMain = isMain;

            // Every mode starts as Normal no matter which owner it belongs to.
            this.Status = StatusType.Normal;
        }

        /// <summary>
        /// ステータスを設定します。
        /// </summary>
        /// <param name="type">ステータス</param>
        public void Set(StatusType type)
        {
            Status = type;
        }

        /// <summary>
        /// ステータスをコピーします。
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(GlobalMode source)
        {
            // ステータスコピー
            Set(source.Status);
        }

        /// <summary>
        /// 現在のステータスが指定したリストに含まれているか確認します。
        /// </summary>
        /// <param name="statusList">ステータスのリスト</param>
        /// <returns>判定結果</returns>
        public bool CheckStatus(params StatusType[] statusList)
        {
            foreach (var check in statusList)
            {
                if (check == Status)
                {
                    return (true);
                }
            }

            return (false);
        }
    };
}

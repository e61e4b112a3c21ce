/*
 * Tracks a configured skip mode plus a temporary skipping flag. CheckSkip reads the skip keys from
 * Cs2InputManager and updates the flag according to the mode, while IsSkipping reports the flag to
 * callers.
 */
using DalraDor;

namespace DalraDor.Module.FeScript
{
    public class KeySkipStatus
    {
        /// <summary>
        /// スキップモードの種類
        /// </summary>
        public enum SkipMode : int
        {
            None = 0,       // スキップしない
            On,             // 常にスキップしている　
            Ctrl            // Ctrlキーをスキップへ関連づける
        };

        private SkipMode skipMode;
        /// <summary>
        /// Separate from skipMode: the mode says how keys may trigger skipping, and this flag says
        /// whether skipping is active right now.
        /// </summary>
        private bool Skipping; // 一時的なスキップモード

        /// <summary>
        /// スキップモードを設定する
        /// </summary>
        public void Set(SkipMode mode)
        {
            this.skipMode = mode;
        }

        /// <summary>
        /// スキップモードを得る
        /// </summary>
        /// <returns>現在のスキップモード</returns>
        public SkipMode Get()
        {
            return this.skipMode;
        }

        /// <summary>
        /// 一時的なスキップモードに入る
        /// </summary>
        public void EnterSkip()
        {
            this.Skipping = true;
        }

        /// <summary>
        /// 一時的なスキップモードを解除する
        /// </summary>
        public void StopSkip()
        {
            this.Skipping = false;
        }

        /// <summary>
        /// 一時的なスキップモードかどうか
        /// </summary>
        /// <returns>true:一時的にスキップしている</returns>
        public bool IsSkipping()
        {
            return this.Skipping;
        }

        /// <summary>
        /// パラメータをリセット
        /// </summary>
        public void Reset()
        {
            this.skipMode = SkipMode.None;
            this.Skipping = false;
        }

        /// <summary>
        /// 入力状態を確認してスキップ状態を決定
        /// </summary>
        public void CheckSkip()
        {
            // With mode None the flag is left exactly as it was, so an earlier EnterSkip stays in
            // effect.
            if (this.skipMode == SkipMode.None) return;

            // 強制スキップキーが押されているなら
            bool isActionSkipForce = Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.SKIPFORCE);
            // 通常スキップキーが押されているなら
            bool isActionSkipNormal = Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.DECIDE);

            // In Ctrl mode the flag follows the force-skip key on each call: held gives true,
            // released gives false.
            if (this.skipMode == SkipMode.Ctrl)
            {
                // 強制スキップで一時スキップ
                if (isActionSkipForce) this.Skipping = true;
                // 強制スキップしていないなら一時スキップ解除
                else this.Skipping = false;
            }
            // In On mode either key turns the flag on, but nothing here turns it off; it stays
            // true until StopSkip or Reset.
            if (this.skipMode == SkipMode.On)
            {
                // いずれかのスキップキーで一時スキップ
                if (isActionSkipNormal || isActionSkipForce) this.Skipping = true;
            }
        }
    }
}

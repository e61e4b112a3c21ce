namespace DalraDor.Config
{
    /// <summary>
    /// テキスト関係の設定
    /// </summary>
    public class TextConfig
    {
        /// <summary>
        /// 文字送りの速さ (0 shows a message at once)
        /// </summary>
        [UnityEngine.SerializeField]
        public int MessageScrollSpeed = 10;
        /// <summary>
        /// オートモードの一文字あたりの待ち (hundredths of a second)
        /// </summary>
        public int AutoModeSpeedChar = 10;
        /// <summary>
        /// オートモードの基本の待ち (tenths of a second)
        /// </summary>
        public int AutoModeSpeedBase = 10;
        /// <summary>
        /// オートモード中に決定で次へ進む
        /// </summary>
        public bool PressDecideToNextAtAuto;
        /// <summary>
        /// オートモードでボイスの終わりを待つ
        /// </summary>
        public bool WaitPcmAtAuto = true;
        /// <summary>
        /// 未読メッセージもスキップする
        /// </summary>
        public bool EnableSkipUnreadMessage;
        /// <summary>
        /// 次のメッセージでボイスを止める
        /// </summary>
        public bool StopPcmNextMessage = true;
        /// <summary>
        /// 既読メッセージは文字送りを飛ばす
        /// </summary>
        public bool SkipScrollReadMessage;
        /// <summary>
        /// 選択肢の後もオートモードを続ける
        /// </summary>
        public bool ContinueAutoAfterSelected;
        /// <summary>
        /// 選択肢の後もスキップを続ける
        /// </summary>
        public bool ContinueSkipAfterSelected;

        /// <summary>
        /// The defaults are not written to JSON; they are attached again on every load through
        /// SetDefault.
        /// </summary>
        [System.NonSerialized]
        TextConfig defaultConfing;

        public void SetDefault(TextConfig defaultValue)
        {
            defaultConfing = defaultValue;
        }

        /// <summary>
        /// With no defaults attached, Reset leaves the current values as they are.
        /// </summary>
        public void Reset()
        {
            if (defaultConfing != null)
            {
                MessageScrollSpeed = defaultConfing.MessageScrollSpeed;
                AutoModeSpeedChar = defaultConfing.AutoModeSpeedChar;
                AutoModeSpeedBase = defaultConfing.AutoModeSpeedBase;
                PressDecideToNextAtAuto = defaultConfing.PressDecideToNextAtAuto;
                WaitPcmAtAuto = defaultConfing.WaitPcmAtAuto;
                EnableSkipUnreadMessage = defaultConfing.EnableSkipUnreadMessage;
                StopPcmNextMessage = defaultConfing.StopPcmNextMessage;
                SkipScrollReadMessage = defaultConfing.SkipScrollReadMessage;
                ContinueAutoAfterSelected = defaultConfing.ContinueAutoAfterSelected;
                ContinueSkipAfterSelected = defaultConfing.ContinueSkipAfterSelected;
            }
        }
    }
}

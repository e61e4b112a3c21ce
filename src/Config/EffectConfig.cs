/*
 * Holds the player-changeable cursor and screen-effect switches, stored as JSON by Unity's
 * JsonUtility. The package default is attached through SetDefault, and Reset copies its four flags
 * back. If no default is attached, Reset leaves the values unchanged.
 */
namespace DalraDor.Config
{
    public class EffectConfig : UnityEngine.ISerializationCallbackReceiver
    {
        /// <summary>
        /// マウスカーソル自動移動機能
        /// </summary>
        [UnityEngine.SerializeField]
        public bool CursorAutoMove = true;
        /// <summary>
        /// マウスカーソル自動非表示機能
        /// </summary>
        public bool CursorAutoHide = true;
        /// <summary>
        /// スクリーンエフェクトスキップ
        /// </summary>
        public bool SkipScreenEffect;
        /// <summary>
        /// ドラマチックモード
        /// </summary>
        public bool EnableDramaticMode;

        /// <summary>
        /// Kept out of the JSON, so the user file holds only the flags.
        /// </summary>
        [System.NonSerialized]
        EffectConfig defaultConfing;

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
        }

        public void SetDefault(EffectConfig defaultValue)
        {
            defaultConfing = defaultValue;
        }

        public void Reset()
        {
            if( defaultConfing != null )
            {
                CursorAutoMove = defaultConfing.CursorAutoMove;
                CursorAutoHide = defaultConfing.CursorAutoHide;
                SkipScreenEffect = defaultConfing.SkipScreenEffect;
                EnableDramaticMode = defaultConfing.EnableDramaticMode;
            }
        }
    }
}

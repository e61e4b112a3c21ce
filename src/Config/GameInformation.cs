namespace DalraDor.Config
{
    /// <summary>
    /// ゲームについての情報
    /// </summary>
    public class GameInformation : UnityEngine.ISerializationCallbackReceiver
    {
        /// <summary>
		/// ブランド
		/// </summary>
        [UnityEngine.SerializeField]
        public string Brand = "ブランド名";
        /// <summary>
		/// タイトル
		/// </summary>
		public string Title = "ゲームタイトル";
        /// <summary>
        /// 作品ID
        /// </summary>
        public string Package = "パッケージ名";
        /// <summary>
        /// ゲームバージョン
        /// </summary>
        public int GameVersion = 100;
        /// <summary>
        /// セーブバージョン
        /// </summary>
        public int SaveVersion = 100;

        /// <summary>
        /// These are empty hooks that the ISerializationCallbackReceiver interface requires; the
        /// fields need no fix-up after loading.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
        }
    }
}

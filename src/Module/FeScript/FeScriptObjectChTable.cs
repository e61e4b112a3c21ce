using UnityEngine;

using DalraDor.File;
using DalraDor.Platform.Unity;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// ImageObject(セレクタ用画像)管理クラス.
	/// </summary>
	internal class FeScriptObjectChTable : FeScriptObjectImage
	{
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="manager"></param>
		/// <param name="id"></param>
		public FeScriptObjectChTable(FeScriptObjectManager manager, int id)
			: base(manager, id)
		{
			// Only the object type differs here; parameter handling, sleep and resume go straight
			// to FeScriptObjectImage.
			objectType = ObjectType.CHTABLE;
		}

		/// <summary>
		/// 初期化パラメータを追加する.
		/// </summary>
		/// <param name="head"></param>
		/// <param name="param"></param>
		public override void SetInitializeParam(System.Collections.Generic.List<InitializeHead> head, System.Collections.Generic.List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public override void Initialize()
		{
		}

		/// <summary>
		/// スリープする.
		/// </summary>
		public override void Sleep()
		{
			base.Sleep();
		}
		
		/// <summary>
		/// スリープを解除する.
		/// </summary>
		public override void Resume()
		{
			base.Resume();
		}
	}
}

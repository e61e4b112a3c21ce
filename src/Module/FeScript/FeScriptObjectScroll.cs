using UnityEngine;

using DalraDor.Platform;
using DalraDor.Platform.Unity;
using DalraDor.Utility;


namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// ButtonObject(スクロールバー)管理クラス.
	/// </summary>
	internal class FeScriptObjectScroll : FeScriptObjectScroll2
	{
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="manager"></param>
		/// <param name="id"></param>
		public FeScriptObjectScroll(FeScriptObjectManager manager, int id)
			: base(manager, id)
		{
			// Tags the object as SCROLL even though every other behaviour comes from
			// FeScriptObjectScroll2, so the manager can tell the two kinds apart.
			objectType = ObjectType.SCROLL;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public override void Initialize()
		{
		}

		/// <summary>
		/// 初期化パラメータを追加する.
		/// </summary>
		/// <param name="head"></param>
		/// <param name="param"></param>
		public override void SetInitializeParam(System.Collections.Generic.List<InitializeHead> head, System.Collections.Generic.List<InitializeParam> param)
		{
			// Passing straight through keeps the POS2 handling of the base class, which sets the
			// movable range and the button size.
			base.SetInitializeParam(head, param);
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

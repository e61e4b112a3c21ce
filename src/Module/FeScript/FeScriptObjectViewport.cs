/*
 * Script object of type VIEWPORT that adds no behaviour of its own: parameters, Sleep and Resume
 * go to the base class, and Initialize does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// ビューポート設定
	/// </summary>
	class FeScriptObjectViewport : FeScriptObject
	{
		public FeScriptObjectViewport( FeScriptObjectManager manager, int id ) : base( manager, id ){
			this.objectType = ObjectType.VIEWPORT;
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
		}
		public override void Initialize()
		{
		}

		public override void Sleep()
		{
			base.Sleep();
		}
		public override void Resume()
		{
			base.Resume();
		}
	}
}

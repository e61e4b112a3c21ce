/*
 * Script object of type STRTABLE that adds no behaviour of its own: initialization parameters,
 * Sleep and Resume all go to the base class, and Initialize does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
	class FeScriptObjectStrTable : FeScriptObject
	{
		public FeScriptObjectStrTable( FeScriptObjectManager manager, int id ) : base( manager, id ){
			this.objectType = ObjectType.STRTABLE;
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

/*
 * Defines a background-table image object that tags itself as BGTABLE and passes parameter setup,
 * sleep and resume straight to the image base.
 */
using System.Collections.Generic;
using UnityEngine;

using DalraDor;

#pragma warning disable 0219 // 변수가 할당만 되고 참조되지 않았습니다.
namespace DalraDor.Module.FeScript
{
	class FeScriptObjectBgTable : FeScriptObjectImage
	{
		public FeScriptObjectBgTable(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			this.objectType = ObjectType.BGTABLE;
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
		}

		/// <summary>
		/// This override is empty, so the base Initialize is not run for this type.
		/// </summary>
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

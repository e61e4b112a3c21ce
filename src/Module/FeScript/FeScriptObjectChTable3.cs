/*
 * Looks up an image through a table that maps an integer id array to a file name, on top of the
 * difference-image base. SetInitializeParam must run before Initialize, because Initialize loads
 * that table from the TABLE file name it captured; LoadImage and GetMax then query the loaded
 * table.
 */
using UnityEngine;

using DalraDor.File;
using DalraDor.Platform.Unity;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// ImageObject(セレクタ用画像)管理クラス.
	/// </summary>
	internal class FeScriptObjectChTable3 : FeScriptObjectDifImage
	{
		string tableFile = "";
		global::DalraDor.ChListTable chTable = new global::DalraDor.ChListTable();

		// constractor
		public FeScriptObjectChTable3(FeScriptObjectManager manager, int id)
			: base(manager, id)
		{
			objectType = ObjectType.CHTABLE3;
		}

		// 初期化パラメータを追加.
		public override void SetInitializeParam(System.Collections.Generic.List<InitializeHead> head, System.Collections.Generic.List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);

			// Only indices present in both lists are read, and if several TABLE entries appear the
			// last one wins.
			for (int i = 0; i < head.Count && i < param.Count; i++)
			{
				if(head[i] == InitializeHead.TABLE)
				{
					tableFile = param[i].paramString;
				}
			}
		}

		// 初期化.
		public override void Initialize()
		{
			base.Initialize();

			chTable.LoadTable(tableFile);
		}

		public int GetMax( int [] ids )
		{
			return chTable.GetCount(ids);
		}

		// 画像を設定する.
		public void LoadImage(int[] ids )
		{
			string filename;
			// Without a matching table entry, the current image is kept.
			if(chTable.Get(out filename, ids))
			{
				base.LoadImage(filename);
			}
		}

		//スリープ.
		public override void Sleep()
		{
			base.Sleep();
		}
		
		//スリープを解除する.
		public override void Resume()
		{
			base.Resume();
		}
	}
}

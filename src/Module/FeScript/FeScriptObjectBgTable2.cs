/*
 * Image object backed by a background list table: a TABLE initialize parameter names the table
 * file, Initialize loads it, and callers then pick images by row and column. The chosen file name
 * is kept so that a separately loaded tone table can give the colour for the current background.
 */
using System.Collections.Generic;
using UnityEngine;

using DalraDor;

#pragma warning disable 0219 // 변수가 할당만 되고 참조되지 않았습니다.
namespace DalraDor.Module.FeScript
{
	class FeScriptObjectBgTable2 : FeScriptObjectImage
	{
		private string tableFile = "";
		private BGListTable bgTable = new BGListTable();
		private BGToneTable bgToneTable = new BGToneTable();
		private string currentFile;

		public FeScriptObjectBgTable2(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			this.objectType = ObjectType.BGTABLE2;
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);

			// Only indexes present in both lists are read, and if TABLE appears more than once the
			// last one wins.
			for(int i=0;i<head.Count && i < param.Count;i++)
			{
				if(head[i] == InitializeHead.TABLE)
				{
					tableFile = param[i].paramString;
				}
			}
		}

		public override void Initialize()
		{
			base.Initialize();

			bgTable.LoadTable(tableFile);
		}

		public int GetMax() { return bgTable.GetMax(); }
		public bool IsExist(int raw, int col) { return bgTable.GetFile(raw,col) != null; }
		public void LoadImage(int raw, int col)
		{
			var fileName = bgTable.GetFile(raw, col);

			if(fileName != null)
			{
				LoadImage(fileName);
			}

			// This is stored even when the lookup returns null, so a later GetCurrentTone looks up
			// null rather than the previous image.
			this.currentFile = fileName;
		}

		public void LoadToneTable(string table)
		{
			bgToneTable.LoadTable(table);
		}

		public Color32 GetCurrentTone()
		{
			Color32 tone;
			bgToneTable.GetFromFile(currentFile, out tone);
			return tone;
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

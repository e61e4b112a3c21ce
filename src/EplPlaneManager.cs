/*
 * Keeps effect planes by string key and saves and restores them as a group. Each plane is written
 * to its own sub-buffer under a "key:tag" entry, where the tag records whether it is a plain or an
 * Effekseer plane. On load, the tag is used to swap the registered plane to the matching class
 * before its data is read back. BeforeOverWrite hands an old plane's status to its replacement,
 * and PushStatus/PopStatus snapshot and restore the planes' current status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraDor;
using DalraDor.Status;
using DalraDor.File;

namespace DalraDor
{
	/// <summary> エフェクトプレーンの管理クラス </summary>
	public class EplPlaneManager : KeyManager<EplPlaneManager , CsEplPlane> , ISaveData
	{
		/// <summary>
		/// Snapshot filled by PushStatus and consumed by PopStatus; null means no snapshot is
		/// pending.
		/// </summary>
		private Dictionary<String , CommonVisualStatus> statusBuffer = null;

		//------------------------------------------------------
		//------------------------------------------------------
		// 番号対応
		// 種類
		private System.Collections.Generic.Dictionary<LayerType , String> PlaneTypes = new System.Collections.Generic.Dictionary<LayerType , string>
		{
			{ LayerType.EplPlane , "epl" },
			{ LayerType.EfkPlane , "efk" },
		};

		//------------------------------------------------------
		/// <summary> 上書きされる前の動作 </summary>
		public override void BeforeOverWrite( string key , CsEplPlane newPlane )
		{
			CsEplPlane oldPlane = this[key];

			// Reassigning the same plane, or filling an empty key, leaves nothing to copy or
			// dispose.
			if ( oldPlane == newPlane ) return;
			if ( oldPlane == null ) return;

			// 上書きされる前のプレーンからステータス情報取得
			newPlane.CopyStatus( oldPlane );

			// 削除
			oldPlane.Dispose();
		}

		/// <summary> キーの文字列を匿名表記→番号表記に変更 </summary>
		public string GetKeyString( int index )
		{
			if ( index < 0 ) return "epl ";
			// For example, index 3 gives "epl 3", and any negative index gives "epl " with no
			// number.
			return string.Format( "epl {0}" , index );
		}

		//------------------------------------------------------
		/// <summary> 指定したLayerのキャッシュ破棄 </summary>
		public void Invalidate()
		{
		}

		//------------------------------------------------------
		/// <summary> ステータスを一時保存 </summary>
		public void PushStatus()
		{
			// Each call replaces any earlier snapshot.
			statusBuffer = new Dictionary<string , CommonVisualStatus>();

			foreach ( var item in objectList )
			{
				var key = item.Key;
				var plane = item.Value;

				CommonVisualStatus status = new CommonVisualStatus();
				status.Copy( plane.VisualStatusSet.Now );
				statusBuffer[key] = status;
			}
		}

		public void PopStatus()
		{
			if ( statusBuffer == null ) return;

			foreach ( var item in objectList )
			{
				var key = item.Key;
				var plane = item.Value;

				if ( statusBuffer.TryGetValue( key , out CommonVisualStatus status ) )
				{
					var nowstatus = plane.VisualStatusSet.Now;
					nowstatus.Copy( status );
					// Keys added after PushStatus are skipped. Restored statuses are flagged for
					// update, and the buffer is dropped so a second PopStatus does nothing.
					nowstatus.SetUpdate();
				}
			}

			statusBuffer = null;
		}
		//------------------------------------------------------
		//------------------------------------------------------
		// プレーンの種類を変更する
		private void ChangePlane( string key , LayerType type )
		{
			CsEplPlane oldPlane = this[key];

			if ( oldPlane == null ) return; // プレーンが存在しない
			if ( oldPlane.LayerType == type ) return; // プレーンが変更不要。

			// ステータスセットが [PlaneVisualStatusSet] か
			if ( oldPlane.VisualStatusSet is PlaneVisualStatusSet )
			{
				// Planes with any other status set stay as they are. The new plane takes the old
				// parent, status and defaults before it is stored under the same key, and only
				// then is the old plane disposed.
				CsEplPlane newPlane = null;

				// プレーンを生成
				switch ( type )
				{
					// Each type creates the plane class that matches it.
					case LayerType.EplPlane:
						newPlane = new CsEplPlane();
						break;
					case LayerType.EfkPlane:
						newPlane = new CsEfkPlane();
						break;
					default: break;
				}

				// Any type other than EplPlane or EfkPlane ends here without changing the
				// registered plane.
				if ( newPlane == null ) return; // 念のため形式判断

				// 親の設定
				CsLayerBase parent = null;
				if ( oldPlane != null )
				{
					parent = oldPlane.ParentLayer;
				}

				newPlane.SetParentLayer( parent );

				// プレーンのステータスをコピー
				newPlane.VisualStatusSet.Copy( oldPlane.VisualStatusSet );
				newPlane.VisualStatusSet.CopyDefault( oldPlane.VisualStatusSet );
				// 新しいプレーンを登録
				this[key] = newPlane;

				// 古いプレーンを削除
				oldPlane.Dispose();
			}
		}

		//------------------------------------------------------
		// データのセーブ＆ロード
		/// <summary>セーブ</summary>
		public void OnSaveData( SaveBuffer saveBuffer )
		{
			// Each entry is stored as "key:tag"; for example, a CsEfkPlane under "epl 3" becomes
			// "epl 3:efk", holding the plane's own serialized sub-buffer.
			foreach ( string key in this.Keys )
			{

				// サブバッファ
				SaveBuffer subBuffer = new SaveBuffer();
				// プレーンを取得
				var item = this[key];
				// 保存先キー用の文字列
				string type = PlaneTypes[item.LayerType];

				// プレーンからデータ取得
				subBuffer.OnSaveDataProcess( item , false );

				// セーブバッファに書き込み
				saveBuffer[key + ":" + type] = subBuffer.ToByteArray();
			}
		}

		/// <summary>ロード</summary>
		public bool OnLoadData( SaveBuffer saveBuffer )
		{
			bool flag = true;
			foreach ( var item in saveBuffer.DataBuffer )
			{
				// Entries whose key does not split into exactly two parts on ':' are ignored.
				var temp = item.Key.Split( ':' );

				// 作成予定の型を取得
				if ( temp.Length == 2 )
				{
					string key = temp[0];
					string type = temp[1];
					// Reverse lookup of the tag; a tag not in PlaneTypes yields the default
					// LayerType value.
					LayerType ltype = PlaneTypes.FirstOrDefault( pair => pair.Value == type ).Key;

					// 必要に応じてプレーンを作成
					ChangePlane( key , ltype );

					// プレーンを取得
					var plane = this[key];

					if ( plane != null )
					{
						// プレーンにデータを送る
						SaveBuffer subBuffer = SaveBuffer.FromByteArray( item.Value );
						if ( subBuffer != null )
						{
							// Failures are ANDed in, so one bad plane makes the result false while
							// the rest still load.
							flag &= subBuffer.OnLoadDataProcess( plane );
						}
					}
				}
			}
			return flag;
		}

		/// <summary>デバッグ用</summary>
		public void OnDebugData( SaveBuffer saveBuffer , SaveDebugText text )
		{
			List<string> keys = new List<string>( saveBuffer.DataBuffer.Keys );
			keys.Sort();

			text.Add( "[EfkPlaneManager]" );
			foreach ( var item in saveBuffer.DataBuffer )
			{
				var temp = item.Key.Split( ':' );

				if ( temp.Length == 2 )
				{
					// プレーンを取得
					var plane = this[temp[0]];

					// Only planes already registered under the key are described; the type tag is
					// not used here.
					if ( plane != null )
					{
						// プレーンにデータを送る
						SaveBuffer subBuffer = SaveBuffer.FromByteArray( item.Value );
						if ( subBuffer != null )
						{
							text.Add( item.Key ?? "" );
							subBuffer.OnDebugDataProcess( plane , text );
						}
					}
				}
			}
		}
		//------------------------------------------------------
		//------------------------------------------------------
		public List<string> GetSavePackKeys() => null;

		/// <summary>読み込んだデータを使用してシーン復帰を行うのでその際の関数</summary>
		public bool OnAfterLoad() => true;
	}

}

using System;
using System.Collections.Generic;

using static DalraDor.CsLayerId;

namespace DalraDor
{
	//====================================================
	// レイヤーID

	public class CsLayerId
	{
		/// <summary>未定義 id </summary>
		public const int UnknownId = -1;
		// レイヤータイプ用 ビットエリアビット数
		private const int NumberBits = 16;
		// レイヤータイプ用 ビットエリア マスク
		private const int TypeMask = unchecked((int)0xffff0000);
		// レイヤーIDナンバー用 ビットエリア マスク
		private const int NumberMask = unchecked((int)0x0000ffff);

		//--------------------------------------------------
		/// <summary>レイヤーID 作成と破棄</summary>

		/// <summary>LayerID値</summary>
		public int LayerId { get { return layerId; } }

		/// <summary>指定したLayerIDのレイヤー種類</summary>
		public LayerType LayerType { get { if (layerId != UnknownId) return IdToType(layerId); return LayerType.Unknown; } }
		/// <summary>指定したLayerIDの個別ナンバー</summary>
		public int IdNumber { get { if (layerId != UnknownId) return IdToNumber(layerId); return UnknownId; } }

		/// <summary>
		/// Stays UnknownId when the layer is null, its type is invalid, the number does not fit in
		/// 16 bits, or no free number could be encoded.
		/// </summary>
		private int layerId = UnknownId;  // 作成したレイヤーID


		/// <param name="layer">レイヤーに結びつける登録するクラス</param>
		/// <param name="idNumber">-1すると自由をそのレイヤー用にする</param>
		public CsLayerId( CsLayerBase layer, int idNumber = UnknownId )
		{
			// レイヤータイプ
			LayerType layerType = layer == null ? LayerType.Unknown : layer.LayerType;
			// 不明
			if ( ! layerType.IsValid() ) return;

			// ID作成
			int id = ToId( layerType, idNumber );
			// ToId fails only for a number with bits above the low 16 set; an explicit number that
			// fails leaves the id unknown, while UnknownId (-1, all bits set) falls back to a free
			// number.
			if ( id == UnknownId )
			{
				// エラー時
				if ( 0 <=  idNumber ) return; // 番号指定時は終了

				// 番号が決定していない時は 自由な値を使用
				SetFreeId( layer );
				return;
			}

			// The id is kept only when AddId registers it; a duplicate leaves the id unknown.
			if ( AddId( id, layer ) ) layerId = id;
		}

		/// <summary>自由なIDを設定</summary>
		/// <param name="layer">レイヤーに結びつける登録するクラス</param>
		public void SetFreeId( CsLayerBase layer )
		{
			// Only an unregistered instance may take a free id, so one object never holds two
			// entries.
			if ( layerId != UnknownId ) return;
			LayerType layerType = layer == null ? LayerType.Unknown : layer.LayerType;

			// Returns the lowest unused number of this type, e.g. used {0,1,3} gives 2.
			int idNum = GetFreeNumber( layerType );

			int id = ToId( layerType, idNum );
			if ( id == UnknownId ) return;

			layerId = id;

			AddId( id, layer );
		}

		/// <summary>登録解除と破棄</summary>
		public void Dispose()
		{
			if ( layerId != UnknownId )
			{
				// Removing by id frees the number for GetFreeNumber; Dispose is a no-op on a
				// second call.
				RemoveId( layerId );
				layerId = UnknownId;
			}
		}
		//--------------------------------------------------
		// LayerID

		/// <summary>レイヤー種類 と 個別ナンバー から LayerID を作成</summary>
		/// <returns>作成したLayerIDを返す</returns>
		public static int ToId( LayerType layerType, int idNumber )
		{
			// Numbers must fit the low 16 bits; a negative or 65536-or-larger value is rejected
			// rather than spilling into the type bits.
			if ( ( idNumber & TypeMask ) != 0 ) return UnknownId; // 重複

			if ( ! layerType.IsValid() ) return UnknownId;

			// Type in the high 16 bits, number in the low 16, e.g. type 3 and number 5 give
			// 0x00030005 = 196613.
			return ( (int)layerType << NumberBits ) + idNumber;
		}

		/// <summary>指定したLayerIDから レイヤー種類 と 個別ナンバー を取り出し </summary>
		/// <returns>取得したLstが返る</returns>
		public static ( LayerType, int ) FromId( int id )
		{
			return ( IdToType( id ), IdToNumber( id ) );
		}

		/// <summary>指定したLayerIDの レイヤー種類 を取り出し</summary>
		/// <returns>取得したLayerTypeを返す</returns>
		public static LayerType IdToType( int id )
		{
			// Arithmetic shift, so an id with the top bit set yields a negative type value.
			return (LayerType)( id >> NumberBits );
		}

		/// <summary>指定したLayerIDの 個別ナンバー を取り出し </summary>
		/// <returns>取得した個別ナンバーを返す</returns>
		public static int IdToNumber( int id )
		{
			return id & NumberMask;
		}
		//--------------------------------------------------
		//--------------------------------------------------
		//--------------------------------------------------
		// レイヤーID管理

		/// <summary>自由に使用できる番号を取得</summary>
		private int GetFreeNumber( LayerType layerType )
		{
			List<int> numbers = new List<int>();
			foreach ( var item in EntryId )
			{
				// 同じ種類
				if ( layerType == IdToType( item.Key ) )
				{
					numbers.Add( IdToNumber( item.Key ) ); // 個別ナンバー追加
				}
			}

			// After sorting, the first gap where the number differs from its index is free; with
			// no gap the result is the count.
			numbers.Sort(); // ナンバーをソートして使用されていない番号を決定
			int num = 0;
			foreach ( var n in numbers )
			{
				if ( num != n ) break; // ナンバーが振られていない番号発見
				++num;
			}

			return num;
		}

		/// <summary>指定したIDを解除</summary>
		/// <returns>削除できると trueが返る</returns>
		private bool RemoveId( int id )
		{
			return EntryId.Remove( id );
		}

		/// <summary>指定したIDを新規登録</summary>
		/// <returns>登録に成功すると trueが返る</returns>
		private bool AddId( int id, CsLayerBase layer )
		{
			if ( ContainsId( id ) ) return false;
			EntryId[id] = layer;
			return true;
		}

		/// <summary>登録済みIDをすべて解除</summary>
		public static void ClearId()
		{
			EntryId.Clear();
		}

		/// <summary>指定したIDが登録されているかどうか</summary>
		/// <returns>登録されていると trueが返る</returns>
		public static bool ContainsId( LayerType layerType, int idNumber )
		{
			return ContainsId( ToId( layerType, idNumber ) );
		}
		/// <summary>指定したIDが登録されているかどうか</summary>
		/// <returns>登録されていると trueが返る</returns>
		public static bool ContainsId( int id )
		{
			return EntryId.ContainsKey( id );
		}

		//--------------------------------------------------
		/// <summary>指定したLayerTypeの配下CsLayerBaseクラスを取得</summary>
		public static CsLayerBase GetLayer( LayerType layerType, int numberId )
		{
			// IDを設定
			int id = ToId( layerType, numberId );

			// An invalid type or number maps to UnknownId, which is never a key, so the lookup
			// returns null.
			if ( EntryId.TryGetValue( id, out CsLayerBase ret ) ) return ret;

			// 存在しない：管理の乱れ
			return null;
		}

		/// <summary>指定したLayerTypeの配下CsLayerBaseクラスリストをDictionary取得</summary>
		/// <param name="layerType">抽出したい物</param>
		public static IReadOnlyDictionary<int, CsLayerBase> GetLayerDictionary( LayerType layerType )
		{
			var list = new Dictionary<int, CsLayerBase>();

			// 全てのアイテムから抽出
			foreach ( var item in EntryId )
			{
				// 所属が一緒
				if ( layerType == IdToType( item.Key ) )
				{
					// ビルドしてリストに登録
					list[IdToNumber( item.Key )] = item.Value;
				}
			}

			return list;
		}
		/// <summary>指定したLayerTypeの配下CsLayerBaseクラスリストをDictionary取得</summary>
		/// <param name="layerTypes">抽出したい物</param>
		public static IReadOnlyDictionary<int, CsLayerBase> GetLayerDictionary( LayerType[] layerTypes )
		{
			var list = new Dictionary<int, CsLayerBase>();

			// 全てのアイテムから抽出
			foreach ( var item in EntryId )
			{
				// 所属が包括関係
				if ( -1 != System.Array.IndexOf( layerTypes, IdToType( item.Key ) ) )
				{
					// ビルドしてリストに登録: keyed by the whole LayerId, as numbers repeat across types
					list[item.Key] = item.Value;
				}
			}

			return list;
		}
		//--------------------------------------------------
		/// <summary>指定したLayerTypeの配下CsLayerBaseクラスリストを取得</summary>
		/// <param name="layerType">抽出したい物</param>
		public static IReadOnlyList<CsLayerBase> GetLayerList( LayerType layerType )
		{
			var list = new List<CsLayerBase>();

			// 全てのアイテムから抽出
			foreach ( var item in EntryId )
			{
				// 所属が一緒
				if ( layerType == IdToType( item.Key ) )
				{
					// リストに登録
					list.Add( item.Value );
				}
			}

			return list;
		}
		/// <summary>指定したLayerTypeの配下CsLayerBaseクラスリストを取得</summary>
		/// <param name="layerTypes">抽出したい物</param>
		public static IReadOnlyList<CsLayerBase> GetLayerList( LayerType[] layerTypes )
		{
			var list = new List<CsLayerBase>();

			// 全てのアイテムから抽出
			foreach ( var item in EntryId )
			{
				// 所属が包括関係
				if ( -1 != System.Array.IndexOf( layerTypes, IdToType( item.Key ) ) )
				{
					// リストに登録
					list.Add( item.Value );
				}
			}

			return list;
		}

		//--------------------------------------------------
		// LayerID 管理

		// Sort順にするため SortedDictionaryを使用する
		// 管理用辞書
		private static SortedDictionary<int, CsLayerBase> EntryId = new SortedDictionary<int, CsLayerBase>();
	}
}

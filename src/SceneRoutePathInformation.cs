/*
 * Records the path of scenes run as a list of RouteNode entries, each holding a scene name and its
 * furthest step, next to a list of InitializeNode variable snapshots. Route nodes refer to
 * snapshots by 64-bit values that MakeInitInfo packs with a step in the upper half and a snapshot
 * index in the lower half. UpdateStep extends the route and AddInitInfo appends snapshots tied to
 * the current last route node. Public route indexes count from the top, where 0 is the newest
 * node. SearchInitNode, EraseInitNode and EraseRoute find or cut back to an earlier point, and
 * Export and Import copy the lists.
 */
using System.Collections.Generic;
using ProtoBuf;
namespace DalraDor
{
	/// <summary>
	/// シーンが実行された経路を記録する情報
	/// シーンの実行ルートを記録していく
	/// </summary>
	public class SceneRoutePathInformation
	{
		/// <summary>
		/// ルートのリスト
		/// </summary>
		List<RouteNode> RouteQueue = new List<RouteNode>();
		/// <summary>
		/// 初期化情報のリスト
		/// </summary>
		List<InitializeNode> InitializeList = new List<InitializeNode>();

		/// <summary>
		/// Returned by GetTopInitInfo when there is no top node or it holds no snapshot references.
		/// </summary>
		const System.UInt64 infoError = 0x8000000080000000;

		/// <summary>
		/// シーンを更新していく
		/// 最上位のシーンと名前が一致していれば更新                 
		/// </summary>
		public void UpdateStep( string scene, int step)
		{
			var topNode = GetTopNode();
			if(topNode!=null)
			{
				if( topNode.sceneName == scene)
				{
					// A step equal to or lower than the stored one changes nothing.
					if( topNode.step < step)
					{
						topNode.step = step;
						System.UInt64 lastinit = GetTopInitInfo();
						// A reference is added only when the newest snapshot is not already the
						// top node's last one: with 3 snapshots and a last reference to index 1,
						// MakeInitInfo(0,2) is appended.
						if( GetInitIndex(lastinit) != InitializeList.Count - 1 )
						{
							topNode.indexInitialize.Add(MakeInitInfo(0,InitializeList.Count-1));
						}
					}
					return;
				}
			}
			// A new node is pushed when the route is empty or the top scene differs, so returning
			// to an earlier scene adds another node rather than reusing the old one.
			topNode = new RouteNode();
			topNode.sceneName = scene;
			topNode.step = step;
			topNode.indexInitialize = new List<System.UInt64>();
			topNode.indexInitialize.Add(MakeInitInfo(0,InitializeList.Count-1));
			RouteQueue.Add(topNode);
		}

		/// <summary>
		/// 初期化情報を追加
		/// </summary>
		public void AddInitInfo(string file,int step, List<int> vars,Dictionary<int,string> strvars)
		{
			InitializeNode init = new InitializeNode();
			init.sceneName = file;
			init.step = step;
			init.varInfo = vars;
			init.varStrInfo = strvars;
			// Ties the snapshot to the list index of the current last route node;
			// SearchInitNodeIndex uses it to skip snapshots taken after a given node.
			init.rootIndex = RouteQueue.Count - 1;

			InitializeList.Add(init);
		}

		/// <summary>
		/// 初期化情報の数を取得する
		/// </summary>
		public int GetInitInfoCount()
		{
			return InitializeList.Count;
		}

		/// <summary>
		/// 最上位の情報を取得
		/// </summary>
		RouteNode GetTopNode()
		{
			if( RouteQueue.Count == 0 )
			{
				return null;
			}
			int index = RouteQueue.Count - 1;
			return RouteQueue[index];
		}

		/// <summary>
		/// シーン経路情報をエクスポートして配列を返します。
		/// </summary>
		/// <returns>シーン経路情報配列</returns>
		public List<RouteNode> ExportRoute()
		{
			// Only the list is copied; the RouteNode objects are shared with this instance.
			List<RouteNode> routeNodeList = new List<RouteNode>( RouteQueue);
			return routeNodeList;
		}

		public void InportRoute( List<RouteNode> data )
		{
			if( data!=null)
			{
				RouteQueue.Clear();
				// A null argument leaves the current route in place.
				RouteQueue = new List<RouteNode>(data);
			}
		}

		/// <summary>
		/// 初期化情報配列をエクスポートして配列を返します。
		/// </summary>
		/// <returns>初期化情報配列</returns>
		public List<InitializeNode> ExportInitList()
		{
			List<InitializeNode> initNodeList = new List<InitializeNode>( InitializeList);
			return initNodeList;
		}

		public void InportInitList( List<InitializeNode> data )
		{
			if( data!=null)
			{
				InitializeList.Clear();
				InitializeList = new List<InitializeNode>(data);

				//念のため、null参照確認
				foreach(InitializeNode node in InitializeList)
				{
					// Missing string tables become empty dictionaries so later readers of
					// varStrInfo never see null.
					if( node.varStrInfo == null )
					{
						node.varStrInfo = new Dictionary<int,string>();
					}
				}
			}
		}

		/// <summary>
		/// ルート配列からインデックスで要素を取得
		/// 上から何番目か
		/// </summary>
		public RouteNode GetRoute( int index)
		{
			if( RouteQueue.Count <= index )
			{
				return null;
			}
			// Converts from-top to list order: with 5 nodes, index 0 maps to 4 and index 4 maps to
			// 0.
			int routeindex = RouteQueue.Count - index - 1;

			return RouteQueue[routeindex];
		}

		/// <summary>
		/// 初期化情報のステップを取得
		/// </summary>
		int GetInitStep( System.UInt64 initinfo)
		{
			int initindex = GetInitIndex(initinfo);
			if( InitializeList.Count <= initindex )
			{
				return -1;
			}
			return InitializeList[initindex].step;
		}

		/// <summary>
		/// 初期化情報からインデックスを取得
		/// </summary>
		int GetInitIndex( System.UInt64 initinfo)
		{
			// Keeps the lower 32 bits, where MakeInitInfo stores the snapshot index.
			return (int)(initinfo & (uint.MaxValue));
		}

		/// <summary>
		/// ルートの最後の初期化情報を取得
		/// </summary>
		System.UInt64 GetTopInitInfo()
		{
			var topNode = GetTopNode();
			if(topNode==null)
			{
				return infoError;
			}

			if( topNode.indexInitialize.Count == 0 )
			{
				return infoError;
			}
			return topNode.indexInitialize[topNode.indexInitialize.Count - 1];
		}

		/// <summary>
		/// 2つの情報を１つにまとめる
		/// </summary>
		System.UInt64 MakeInitInfo( int step, int index)
		{
			// Casting through uint keeps each value to 32 bits so a negative index cannot spill
			// into the step half; every call here passes step 0, so GetInitStep reads the step
			// from the snapshot itself.
			return (((System.UInt64)((uint)step)) << 32 |((System.UInt64)((uint)index)));
		}

		/// <summary>
		/// ルートの番号と実行行数から前回の初期化情報を再現する
		/// </summary>
		public InitializeNode SearchInitNode( int routeindex, int step )
		{
			// When no snapshot matches, the first one is used, and null is returned only when
			// there are none.
			int index = SearchInitNodeIndex( routeindex,step);
			if( index == -1)
			{ 
				if( InitializeList.Count == 0 )
				{
					return null;
				}
				index = 0;
			}

			return InitializeList[index];
		}

		/// <summary>
		/// 指定したステップの初期化情報のインデックスを探す
		/// </summary>
		private int SearchInitNodeIndex( int routeindex, int step )
		{
			RouteNode node = GetRoute(routeindex);
			if( node.indexInitialize.Count == 0 )
			{
				return -1;
			}

			// Converts to list order so it can be compared with InitializeNode.rootIndex.
			routeindex = RouteQueue.Count - routeindex - 1;
			// References are checked newest first; the first valid one whose snapshot step is at
			// or before the requested step wins.
			for( int i = node.indexInitialize.Count - 1 ; i >= 0 ; i-- )
			{
				System.UInt64 initinfo = node.indexInitialize[i];
				int index = GetInitIndex(initinfo);
				if( index < 0 || InitializeList.Count <= index )
				{
					continue;
				}
				if( InitializeList[index].rootIndex > routeindex )
				{
					continue;
				}
				int initstep = GetInitStep(initinfo);
				if( step >= initstep )
				{
					return index;
				}
			}
			// When nothing matches, index 0 is returned, or -1 when there are no snapshots.
			return InitializeList.Count == 0 ? -1 : 0;
		}

		/// <summary>
		/// 指定したステップの初期化情報のインデックスを探す
		/// </summary>
		public int GetInitNodeIndex( int routeindex, int step )
		{
			InitializeNode init = SearchInitNode(routeindex,step);
			// Turns the snapshot's rootIndex back into a from-top route index.
			return RouteQueue.Count - init.rootIndex - 1;
		}

		/// <summary>
		/// 指定したステップの初期化情報まで削除する
		/// </summary>
		public void EraseInitNode(int routeindex, int step)
		{
			//削除する場所を探す
			int index = SearchInitNodeIndex( routeindex,step);
			if( index == -1)
			{
				return;
			}

			// With snapshot steps 0, 10 and 20 and step 15, index 1 matches and only index 2
			// onward is removed; a fallback to index 0 with a later step removes everything.
			if(InitializeList[index].step<=step)
			{
				//超えているなら1つ次から消す
				index++;
			}

			//削除
			if(index < InitializeList.Count)
			{
				InitializeList.RemoveRange(index, InitializeList.Count - index);
			}
		}

		/// <summary>
		/// インデックス以下とステップ以上なら次のシーンにインポート
		/// </summary>
		public void EraseRoute(int index, int step)
		{
			//上から何番目かを反転して、全配列中のインデックスにする			
			index = RouteQueue.Count-index;

			// With 5 nodes and index 2 the start is 3, so the top two nodes are removed and the
			// new top node gets the given step.
			if( index < RouteQueue.Count)
			{
				RouteQueue.RemoveRange(index, RouteQueue.Count - index);
			}

			//更新する場所
			index--;
			if( index >= 0 && index < RouteQueue.Count)
			{
				RouteQueue[index].step = step;
			}
		}

		/// <summary>
		/// 実行箇所から、探せるようなインデックスを取得
		/// </summary>
		public RawPosition GetCurrentRawPosition()
		{
			//生ポジションに変換
			RawPosition pos;
			// The route must not be empty, since index would be -1 and the indexer throws.
			pos.index = RouteQueue.Count - 1;
			pos.step = RouteQueue[pos.index].step;
			return pos;
		}

		/// <summary>
		/// 実行箇所から生成した値をインデックスにして切り替える
		/// </summary>
		public int GetIndexFromRawPosition( RawPosition pos)
		{
			// A raw position stores the list index counted from the bottom, which stays fixed when
			// new nodes are pushed; this converts it back to a from-top index.
			return RouteQueue.Count - pos.index - 1;
		}

		/// <summary>
		/// 生成した値をステップにして切り替える
		/// </summary>
		public int GetStepFromRawPosition( RawPosition pos)
		{
			return pos.step;
		}

		public bool IsValidRawPosition(RawPosition pos)
		{
			// Only the index is checked; the step is not validated.
			if( pos.index < 0 )
			{
				return false;
			}
			if( pos.index >= RouteQueue.Count)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// ルート情報
		/// </summary>
		[ProtoContract]
		public class RouteNode
		{
			/// <summary>
			/// シーン名
			/// </summary>
			[ProtoMember(1)]
			public string sceneName;
			/// <summary>
			/// ステップ数
			/// </summary>
			[ProtoMember(2)]
			public int step;
			/// <summary>
			/// 初期化に使った初期化情報の配列
			/// 63から32bitがステップ数、31から0が初期化情報のインデックス
			/// </summary>
			[ProtoMember(3)]			
			public List<System.UInt64> indexInitialize;
		}

		/// <summary>
		/// 初期化情報
		/// </summary>
		[ProtoContract]
		public class InitializeNode
		{
			/// <summary>
			/// シーン名
			/// </summary>
			[ProtoMember(1)]
			public string sceneName;	//再生シーン名
			/// <summary>
			/// ステップ番号
			/// </summary>
			[ProtoMember(2)]
			public int step;			//実行ステップ番号
			/// <summary>
			/// 数値変数
			/// </summary>
			[ProtoMember(3)]
			public List<int> varInfo;
			/// <summary>
			/// 文字列変数
			/// </summary>
			[ProtoMember(4)]
			public Dictionary<int,string> varStrInfo;
			/// <summary>
			/// ルート上でのインデックス
			/// </summary>
			[ProtoMember(5)]
			public int rootIndex;
		}

		/// <summary>
		/// Position in list order plus a step, as produced by GetCurrentRawPosition.
		/// </summary>
		public struct RawPosition
		{
			public int index;
			public int step;
		}
	}
}

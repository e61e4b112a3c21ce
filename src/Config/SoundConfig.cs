/*
 * Keeps per-category sound settings as a tree of nodes. The package JSON gives the default tree,
 * and a working copy is made from it; a user file in SaveFolder then overwrites only the
 * adjustable values of nodes with matching labels. A node is found either by label plus file name
 * or by a path of ids. The Final getters walk up the parent links that SoundConfigInfo rebuilds
 * after every load or copy, combining each level's values.
 */
using UnityEngine;
using DalraDor.File;

namespace DalraDor.Config
{
	public class SoundConfig
	{
		/// <summary>
		/// This is the working tree that the setters change and Save writes; it stays null when no
		/// package default was read.
		/// </summary>
		SoundConfigInfo soundConfigInfo;
		/// <summary>
		/// The package tree is only a source for Reset; the setters never change it.
		/// </summary>
		SoundConfigInfo defaultSoundConfigInfo;

		public SoundConfig()
		{
			using (var file = PackageManager.Instance.SearchFile("config/SoundConfig.json", true))
			{
				if (file != null)
				{
					string text = file.ReadString();
					if (text != null)
					{
						defaultSoundConfigInfo = JsonUtility.FromJson<SoundConfigInfo>(text);
					}
				}
			}
			Reset();

			// ConfigData.Instance must already have decided SaveFolder, which is why ConfigData
			// creates this object after its save section.
			string path = ConfigData.Instance.SaveFolder + "/SoundConfig.json";
			if (System.IO.File.Exists(path) == true)
			{
				string text = System.IO.File.ReadAllText(path);
				var mg = JsonUtility.FromJson<SoundConfigInfo>(text);
				MargeInfo(soundConfigInfo, mg);
			}
		}

		/// <summary>
		/// システムが持つ値に戻す
		/// </summary>
		public void Reset()
		{
			if (defaultSoundConfigInfo != null)
			{
				soundConfigInfo = new SoundConfigInfo();
				soundConfigInfo.Copy(defaultSoundConfigInfo);
			}
		}

		/// <summary>
		/// システムが持つ値に戻す
		/// </summary>
		/// <param name="label"></param>
		public void Reset(string label)
		{
			// Both trees resolve the label the same way, so an unknown label falls back to each
			// tree's first top-level node, and that node is the one reset.
			var node = soundConfigInfo.SearchFromFilename(label, null);
			var dnode = defaultSoundConfigInfo.SearchFromFilename(label, null);
			if( node != null && dnode != null )
			{
				node.play = dnode.play;
				node.volume = dnode.volume;
				node.mute = dnode.mute;
				node.vpratio = dnode.vpratio;
			}
		}

		/// <summary>
		/// システムが持つ値に戻す
		/// </summary>
		/// <param name="ids"></param>
		public void Reset(int[] ids)
		{
			var node = soundConfigInfo.SearchFromIds(ids);
			var dnode = defaultSoundConfigInfo.SearchFromIds(ids);
			if (node != null && dnode != null)
			{
				node.play = dnode.play;
				node.volume = dnode.volume;
				node.mute = dnode.mute;
				node.vpratio = dnode.vpratio;
			}
		}

		void ResetAttachMixer()
		{
		}

		/// <summary>
		/// コンフィグファイルをセーブする
		/// </summary>
		public void Save()
		{
			if( soundConfigInfo == null )
			{
				return;
			}

			// Writes the whole working tree, structure included, though loading takes only the
			// adjustable values from this file.
			string path = ConfigData.Instance.SaveFolder + "/SoundConfig.json";
			string json = JsonUtility.ToJson(soundConfigInfo);
			System.IO.File.WriteAllText(path, json, System.Text.Encoding.UTF8);
		}

		public string SearchLabelFromFilename(string name)
		{
			if (defaultSoundConfigInfo == null)
			{
				return "";
			}
			if ( soundConfigInfo == null )
			{
				Reset();
			}
			// With a null label the search starts at the first top-level node. The result is the
			// label of that node's direct child with the longest prefix of the lowercased name, or
			// the top-level node's own label when no child matches.
			var node = soundConfigInfo.SearchFromFilename(null, name);
			if( node == null )
			{
				return "";
			}
			return node.label;
		}

		public string SearchMixerFromFilename(string label, string name)
		{
			if (defaultSoundConfigInfo == null)
			{
				return "";
			}
			if ( soundConfigInfo == null )
			{
				Reset();
			}
			var node = soundConfigInfo.SearchFromFilename(label, name);
			if (node == null)
			{
				return "";
			}
			return node.mixer;
		}

		public string SearchFileTagFromLabel(string label, string name = null)
		{
			if (defaultSoundConfigInfo == null)
			{
				return "";
			}
			if (soundConfigInfo == null)
			{
				Reset();
			}
			var node = soundConfigInfo.SearchFromFilename(label, name);
			if (node == null)
			{
				return "";
			}
			return node.filetag;
		}

		System.Collections.Generic.List<string> Labels;

		/// <summary>
		/// すべてのラベルの配列
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.List<string> GetLabelArray()
		{
			// The list is built on the first call that finds data and is returned unchanged on
			// later calls.
			if( Labels == null && soundConfigInfo != null && soundConfigInfo.InfoList != null )
			{
				Labels = new System.Collections.Generic.List<string>();
				_GetLabelArray( soundConfigInfo.InfoList, Labels );
			}
			return Labels;
		}

		void _GetLabelArray(System.Collections.Generic.List<SoundConfigInfo.ListInfoNode> node, System.Collections.Generic.List<string> labels)
		{
			foreach (var n in node)
			{
				// Order is depth-first with each parent before its children. A node without a
				// label is skipped together with its whole subtree.
				if (string.IsNullOrEmpty(n.label) == false)
				{
					labels.Add(n.label);
					if ( n.childs != null )
					{
						_GetLabelArray(n.childs, labels);
                    }
				}
			}
		}

		/// <summary>
		///  音量を取得する
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public float GetVolume(string label, string filename)
		{
			// A label missing from the map resolves to the first top-level node, so that node's
			// volume is returned. The 1.0 fallback applies only when the tree is empty.
			var node = soundConfigInfo.SearchFromFilename(label, filename);
			if (node == null)
			{
				return 1.0f;
			}
			return node.volume;
		}

		/// <summary>
		/// 音量を設定する
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <param name="vol"></param>
		public void SetVolume(string label, string filename, float vol)
		{
			var node = soundConfigInfo.SearchFromFilename(label, filename);
			if (node != null)
			{
				node.volume = vol;
            }
		}

		/// <summary>
		///  音量を取得する
		/// </summary>
		/// <param name="ids"></param>
		/// <returns></returns>
		public float GetVolume(int[] ids)
		{
			// A null node means the id path matched nothing or was empty, and the getter then
			// returns 1.0.
			var node = soundConfigInfo.SearchFromIds(ids);
			if (node == null)
			{
				return 1.0f;
			}
			return node.volume;
		}

		/// <summary>
		/// 音量を設定する
		/// </summary>
		/// <param name="ids"></param>
		/// <param name="vol"></param>
		public void SetVolume(int[] ids, float vol)
		{
			var node = soundConfigInfo.SearchFromIds(ids);
			if (node != null)
			{
				node.volume = vol;
			}
		}

		/// <summary>
		///  音量を取得する
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public float GetFinalVolume(string label, string filename)
		{
			float vol = 1.0f;
			// Multiplies volumes from the node up to its top-level ancestor, and a mute anywhere
			// on the way forces 0. A 0.5 node under a 0.8 parent under a 1.0 top node gives 0.4;
			// if the parent were muted, the result would be 0.
			for( var node = soundConfigInfo.SearchFromFilename(label, filename); node != null; node = node.parent )
			{
				if( node.mute )
				{
					vol = 0.0f;
					break;
				}
				vol *= node.volume;
			}
			return vol;
		}

		/// <summary>
		///  ミュートを取得する
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool GetMute(string label, string filename)
		{
			var node = soundConfigInfo.SearchFromFilename(label, filename);
			if (node == null)
			{
				return false;
			}
			return node.mute;
		}

		/// <summary>
		/// ミュートを設定する
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <param name="mute"></param>
		public void SetMute(string label, string filename, bool mute)
		{
			var node = soundConfigInfo.SearchFromFilename(label, filename);
			if (node != null)
			{
				node.mute = mute;
			}
		}

		/// <summary>
		///  ミュートを取得する
		/// </summary>
		/// <param name="ids"></param>
		/// <returns></returns>
		public bool GetMute(int[] ids)
		{
			var node = soundConfigInfo.SearchFromIds(ids);
			if (node == null)
			{
				return false;
			}
			return node.mute;
		}

		/// <summary>
		/// ミュートを設定する
		/// </summary>
		/// <param name="ids"></param>
		/// <param name="mute"></param>
		public void SetMute(int[] ids, bool mute)
		{
			var node = soundConfigInfo.SearchFromIds(ids);
			if (node != null)
			{
				node.mute = mute;
			}
		}

		/// <summary>
		///  再生許可を取得する
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool GetPlay(string label, string filename)
		{
			var node = soundConfigInfo.SearchFromFilename(label, filename);
			if (node == null)
			{
				return false;
			}
			return node.play;
		}

		/// <summary>
		/// 再生許可を設定する
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <param name="play"></param>
		public void SetPlay(string label, string filename, bool play)
		{
			var node = soundConfigInfo.SearchFromFilename(label, filename);
			if (node != null)
			{
				node.play = play;
			}
		}

		/// <summary>
		///  再生許可を取得する
		/// </summary>
		/// <param name="ids"></param>
		/// <returns></returns>
		public bool GetPlay(int[] ids)
		{
			var node = soundConfigInfo.SearchFromIds(ids);
			if (node == null)
			{
				return false;
			}
			return node.play;
		}

		/// <summary>
		/// 再生許可を設定する
		/// </summary>
		/// <param name="ids"></param>
		/// <param name="play"></param>
		public void SetPlay(int[] ids, bool play)
		{
			var node = soundConfigInfo.SearchFromIds(ids);
			if (node != null)
			{
				node.play = play;
			}
		}

		/// <summary>
		/// 再生が許可されているか取得する
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public bool GetFinalPlay(string label, string filename)
		{
			// Playback is allowed only if no node on the way up has play cleared. A node that is
			// not found leaves the loop empty and yields true, unlike GetPlay, which returns
			// false.
			for (var node = soundConfigInfo.SearchFromFilename(label, filename); node != null; node = node.parent)
			{
				if (node.play == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// ラベルによっては同時発声数を下げるなどの
		/// 処理のための優先度、基本は 1.0 で、小さいほど優先度は低くなる
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public float GetVoicePlayingRatio(string label, string filename)
		{
			var node = soundConfigInfo.SearchFromFilename(label, filename);
			if (node == null)
			{
				return 1.0f;
			}
			return node.vpratio;
		}

		/// <summary>
		/// ラベルによっては同時発声数を下げるなどの
		/// 処理のための優先度、基本は 1.0 で、小さいほど優先度は低くなる
		/// </summary>
		/// <param name="label"></param>
		/// <param name="ratio"></param>
		/// <returns></returns>
		public void SetVoicePlayingRatio(string label, string filename, float ratio)
		{
			var node = soundConfigInfo.SearchFromFilename(label, filename);
			if (node != null)
			{
				node.vpratio = ratio;
			}
		}

		/// <summary>
		/// 同じラベルの優先度を合計して、どれだけ優先度が低いか返す
		/// </summary>
		/// <param name="label"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		public float GetFinalVoicePlayingRatio(string label, string filename)
		{
			float ratio = 1.0f;
			// This is the product of the ratios up the parent chain, so 0.5 under 0.5 gives 0.25,
			// and no node found gives 1.0.
			for (var node = soundConfigInfo.SearchFromFilename(label, filename); node != null; node = node.parent)
			{
				ratio *= node.vpratio;
			}
			return ratio;
		}

		public bool IsVoice(string label, string filename)
		{
			var node = soundConfigInfo.SearchFromFilename(label, filename);
			if (node == null)
			{
				return false;
			}
			return node.voice;
		}

		public SoundConfigInfo.ListInfoNode SearchNode(string label, string filename)
		{
			return soundConfigInfo.SearchFromFilename(label, filename);
		}

		/// <summary>
		/// Copies only volume, mute, play, voice and vpratio from the user tree onto working nodes
		/// with the same label. Ids, mixers, prefixes, file tags and children stay as the package
		/// defines them, and user labels the package lacks are ignored. The lookup in mg works
		/// because mg's InfoMap was built when it was deserialized.
		/// </summary>
		void MargeInfo(SoundConfigInfo src, SoundConfigInfo mg)
		{
			foreach (var item in src.InfoMap)
			{
				var node = mg.InfoMap.ContainsKey(item.Value.label) ? mg.SearchFromFilename(item.Value.label, null) : null;
				if (node != null)
				{
					item.Value.volume = node.volume;
					item.Value.mute = node.mute;
					item.Value.play = node.play;
					item.Value.voice = node.voice;
					item.Value.vpratio = node.vpratio;
				}
			}
		}
	}

	/// <summary>
	///  ボリュームやミュート状態の情報
	/// </summary>
	[System.Serializable]
	public class SoundConfigInfo : ISerializationCallbackReceiver
	{
		/// <summary>
		/// 情報
		/// </summary>
		[SerializeField]
		public System.Collections.Generic.List<ListInfoNode> InfoList;

		/// <summary>
		/// Each node is one category in the tree. Every field except parent goes into the JSON.
		/// </summary>
		[System.Serializable]
		public class ListInfoNode
		{
			/// <summary>
			/// 名前
			/// </summary>
			[SerializeField]
			public string label;
			/// <summary>
			/// 区別用 id
			/// </summary>
			public int id;
			/// <summary>
			/// 音量
			/// </summary>
			public float volume;
			/// <summary>
			/// 音を消すかどうか？
			/// </summary>
			public bool mute;
			/// <summary>
			/// 再生するかどうか？
			/// </summary>
			public bool play;
			/// <summary>
			/// ボイスかどうか？
			/// </summary>
			public bool voice;
			/// <summary>
			/// ラベルによっては同時発声数を下げるなどの
			/// 処理のための優先度、基本は 1.0 で、小さいほど優先度は低くなる
			/// </summary>
			public float vpratio;
			/// <summary>
			/// AudioMixer 用
			/// </summary>
			public string mixer;
			/// <summary>
			/// ファイル名で親子関係を作る、ファイル名のプレフィックス
			/// </summary>
			public string prefix;
			/// <summary>
			/// ファイルの末尾につけた文字列
			/// </summary>
			public string filetag;
			public System.Collections.Generic.List<ListInfoNode> childs;
			/// <summary>
			/// Not serialized, so it is null after any load until the owner's OnAfterDeserialize
			/// runs MakeTree; top-level nodes keep null.
			/// </summary>
			[System.NonSerialized]
			public ListInfoNode parent;

			/// <summary>
			/// Deep-copies the node and all its descendants into new objects but leaves parent
			/// unset; SoundConfigInfo.Copy rebuilds the parent links afterwards.
			/// </summary>
			public void Copy(ListInfoNode from)
			{
				label = from.label;
				id = from.id;
				volume = from.volume;
				mute = from.mute;
				play = from.play;
				voice = from.voice;
				vpratio = from.vpratio;
				mixer = from.mixer;
				prefix = from.prefix;
				filetag = from.filetag;

				childs = null;
				if (from.childs != null)
				{
					childs = new System.Collections.Generic.List<ListInfoNode>();
					foreach (var item in from.childs)
					{
						var node = new ListInfoNode();
						node.Copy(item);
						childs.Add(node);
					}
				}
			}

			public void CopyMixer(ListInfoNode from)
			{
				mixer = from.mixer;
				if (from.childs != null)
				{
					foreach (var item in from.childs)
					{
						var node = new ListInfoNode();
						node.CopyMixer(item);
					}
				}
			}

			/// <summary>
			/// Picks the direct child whose prefix is the longest start of name, and on equal
			/// lengths the earlier child wins. An empty prefix never wins, because the length must
			/// exceed the best so far, which starts at 0. With children prefixed "v" and "vo_",
			/// "vo_001" picks "vo_". Names arrive lowercased, so a prefix holding uppercase letters
			/// never matches.
			/// </summary>
			public ListInfoNode FindChildFromPrefix(string name)
			{
				if( this.childs == null )
				{
					return null;
				}
				ListInfoNode NodeResult = null;
				int length = 0;
				foreach( var node in this.childs )
				{
					if( name.StartsWith(node.prefix) && length < node.prefix.Length)
					{
						NodeResult = node;
						length = node.prefix.Length;
                    }
				}
				return NodeResult;
			}
		}

		[System.NonSerialized]
		public System.Collections.Generic.Dictionary<string, ListInfoNode> InfoMap;

		public void OnBeforeSerialize()
		{
		}

		/// <summary>
		/// Rebuilds the derived state: parent links over the whole tree, then InfoMap from label to
		/// node. Each top-level node is added followed by its subtree. On a repeated label the
		/// first node wins, and a node whose label is null or repeated is left out with its
		/// subtree.
		/// </summary>
		public void OnAfterDeserialize()
		{
			if (InfoMap == null)
			{
				InfoMap = new System.Collections.Generic.Dictionary<string, ListInfoNode>();
			}
			InfoMap.Clear();

			MakeTree(InfoList, null);

			foreach (var item in InfoList)
			{
				if (item.label != null && InfoMap.ContainsKey(item.label) == false)
				{
					InfoMap.Add(item.label, item);
					AddChildInfoMap(item);
				}
			}
		}

		void MakeTree(System.Collections.Generic.List<ListInfoNode> list, ListInfoNode parent)
		{
			foreach (var item in list)
			{
				item.parent = parent;
				if (item.childs != null && item.childs.Count > 0)
				{
					MakeTree(item.childs, item);
				}
			}
		}

		void AddChildInfoMap(ListInfoNode node)
		{
			if (node.childs != null)
			{
				foreach (var item in node.childs)
				{
					if (item.label != null && InfoMap.ContainsKey(item.label) == false)
					{
						InfoMap.Add(item.label, item);
						AddChildInfoMap(item);
					}
				}
			}
		}

		/// <summary>
		/// 再生中身が呼びされたときに、label と file から情報を引っ張ってくる
		/// </summary>
		/// <param name="label"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public ListInfoNode SearchFromFilename(string label, string name)
		{
			if (InfoList == null)
			{
				return null;
			}

			if (InfoList.Count == 0)
			{
				return null;
			}

			if (name != null)
			{
				name = name.ToLower();
			}

			// Without a label, the first top-level node is the starting point. A label not in the
			// map returns the first top-level node at once, without using the name.
			string tag = InfoList[0].label;
			if (label != null)
			{
				tag = label;
			}
			if (InfoMap.ContainsKey(tag) == false)
			{
				return InfoList[0];
			}
			var node = InfoMap[tag];
			int prefix = 0;

			// Only the starting node's direct children are compared, so a match never goes more
			// than one level down.
			if ( node != null && name != null )
			{
				var child = node.FindChildFromPrefix(name);
				if( child != null && prefix <= child.prefix.Length)
				{
					node = child;
					prefix = child.prefix.Length;
				}
			}

			return node;
		}

		public ListInfoNode SearchFromIds(int[] ids)
		{
			if (InfoList == null)
			{
				return null;
			}

			if (InfoList.Count == 0)
			{
				return null;
			}

			// The id path starts below the first top-level node, so {2, 5} picks its child with id
			// 2 and then that child's child with id 5. At each level the first item with the id is
			// taken and later ones are never tried; an empty path gives null.
			return _SearchFromId( ids, 0, InfoList[0].childs );
		}

		ListInfoNode _SearchFromId(int[] ids, int depth, System.Collections.Generic.List<ListInfoNode> list)
		{
			if( ids.Length <= depth )
			{
				return null;
            }
			foreach( var item in list )
			{
				if( item.id == ids[depth])
				{
					depth++;
					if (ids.Length <= depth)
					{
						return item;
					}
					return _SearchFromId(ids, depth, item.childs);
				}
			}
			return null;
        }

		/// <summary>
		/// Replaces this tree with a deep copy of from. OnAfterDeserialize must follow, because the
		/// copied nodes have no parent links and the map still points at the old nodes.
		/// </summary>
		public void Copy(SoundConfigInfo from)
		{
			if (InfoList == null)
			{
				InfoList = new System.Collections.Generic.List<ListInfoNode>();
			}
			InfoList.Clear();

			foreach (var item in from.InfoList)
			{
				var node = new ListInfoNode();
				node.Copy(item);
				InfoList.Add(node);
			}
			OnAfterDeserialize();
		}
	}
}

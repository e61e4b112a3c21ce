/*
 * Abstract base for script-driven objects that owns a MotionPlayer queue of CsMotion entries, runs
 * it on each update and saves it into a SaveBuffer. Text commands reach the queue through the
 * string overloads of SetMotion and InsertTopMotion, which split on spaces and call virtual array
 * overloads for subclasses to override. UpdateMotion honours a terminate request by running one
 * last update and then clearing the queue. Saving writes each savable motion under a numbered key
 * in a nested buffer stored under "motion". Loading rebuilds the motions by reflection from those
 * keys, and DebugMotion walks the same data to produce readable text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	using File;
	using Motion;
	using Graphic;
	using Graphic.Extensions;
	using Sound;
	using Status;
	using Event;
	using Text;
	using Video;
	using StatusObject;

	public abstract class CsObject : CsObjectBase, ISaveData
	{
		protected bool isDispose;

		public bool IsDispose { get { return isDispose; } }

		// モーション再生制御
		protected MotionPlayer MotionPlayer = new MotionPlayer();

		// セーブ用
		protected const string strMotion = "motion";

		/// <summary>
		/// Clears the motion queue once; isDispose makes later calls do nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (!isDispose)
			{
				ClearMotion();

				isDispose = true;
			}
		}

		public virtual void Reset()
		{
		}

		/// <summary>
		/// Uses is null, which bypasses Unity's overloaded equality, so a destroyed object that is
		/// still referenced counts as not null here.
		/// </summary>
		public bool IsNull(GameObject gameObject)
		{
			if(gameObject is null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The != test uses Unity's equality, so an already-destroyed object is not passed to
		/// Destroy again. The reference is then cleared, so the caller's variable ends up null
		/// either way.
		/// </summary>
		public void DestroyGameObject(ref GameObject gameObject)
		{
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}

			if(!(gameObject is null))
			{
				gameObject = null;
			}
		}

		//--------------------------------------------------------------------------------------
		// モーション再生制御
		//--------------------------------------------------------------------------------------
		public List<CsMotion> GetMotionList()
		{
			// Returns a new list holding the same motion objects, so changing the list leaves the
			// queue as it is.
			return new List<CsMotion>(MotionPlayer.MotionList);
		}
		public virtual void InsertMotionList(List<CsMotion> list)
		{
			// Puts the given motions ahead of the current ones, keeping their order.
			MotionPlayer.MotionList.InsertRange(0, list);
		}
		public bool IsTerminateMotion { get { return MotionPlayer.IsTerminate; } }
		public bool IsTerminateOneshotMotion { get { return MotionPlayer.IsTerminateOneshot; } } 
		public bool IsIncludeContinuation { get { return MotionPlayer.IsIncludeContinuation; } }
		//-----------------------------------------------------
		// 関数名	：SetMotion
		// 引　数	：string[] param	引数が入った配列
		// 戻り値	：bool
		// 説　明	：Param〜系の命令を実行する
		//=====================================================
		public virtual bool SetMotion(string[] param)
		{
			// The base class accepts no commands.
			return false;
		}
		//-----------------------------------------------------
		// 関数名	：SetMotion
		// 引　数	：string param	引数が入った文字列
		// 戻り値	：bool
		// 説　明	：Param〜系の命令を実行する
		//=====================================================
		public bool SetMotion(string command)
		{
			// Splits on single spaces, so two spaces in a row leave an empty element in the array.
			string[] param = command.Split(' ');
			return SetMotion(param);
		}

		//-----------------------------------------------------
		// 関数名	：InsertTopMotion
		// 引　数	：string[] param	引数が入った配列
		// 戻り値	：bool
		// 説　明	：Param〜系の命令を実行リストの先頭に追加する
		//=====================================================
		public virtual bool InsertTopMotion(string[] param)
		{
			return false;
		}
		//-----------------------------------------------------
		// 関数名	：InsertTopMotion
		// 引　数	：string param	引数が入った文字列
		// 戻り値	：bool
		// 説　明	：Param〜系の命令を実行リストの先頭に追加する
		//=====================================================
		public bool InsertTopMotion(string command)
		{
			string[] param = command.Split(' ');
			return InsertTopMotion(param);
		}

		//-----------------------------------------------------
		// 関数名	：ClearMotion
		// 引　数	：なし
		// 戻り値	：なし
		// 説　明	：Param〜系の命令をすべて解除する
		//=====================================================
		public void ClearMotion()
		{
			MotionPlayer.Clear();
		}

		public void ClearMotionTerminate()
		{
			MotionPlayer.ClearTerminateFlag();
		}

		//-----------------------------------------------------
		// 関数名	：UpdateMotion
		// 引　数	：float timeSecond
		// 戻り値	：更新があるかないか
		// 説　明	：Paramを更新する
		//=====================================================
		public virtual bool UpdateMotion(float timeSecond)
		{
			// モーション停止要求があればパラメータを全て解除
			if (MotionPlayer.IsTerminate)
			{
				// Returns true only if a final update actually ran. With a terminate request and
				// an empty queue nothing runs and false is returned; with motions left, they get
				// one last update before the clear.
				bool b = false;
				if (MotionPlayer.MotionCount > 0)
				{
					MotionPlayer.Update(timeSecond);
					b = true;
				}
				MotionPlayer.Clear();
				return b;
			}
			else
			{
				MotionPlayer.Update(timeSecond);
				return true;
			}
		}

		//-----------------------------------------------------
		// 関数名	：TerminateMotion
		// 引　数	：なし
		// 戻り値	：なし
		// 説　明	：Paramをすべて解除する予約
		//			：パラメータの更新中に呼ばれたら、次のフレームの更新時に呼び出す
		//=====================================================
		public void TerminateMotion()
		{
			MotionPlayer.Terminate();
		}

		//--------------------------------------------------------------------------------------
		// セーブ・ロード
		//--------------------------------------------------------------------------------------
		protected void SaveMotion(SaveBuffer saveBuffer)
		{
			List<CsMotion> motionList = MotionPlayer.MotionList;
			// An empty queue writes nothing. The "motion" key is then absent, and LoadMotion
			// treats that as success with no motions.
			if (motionList.Count == 0)
			{
				return;
			}

			SaveBuffer motionSaveBuffer = new SaveBuffer();
			int count = 0;
			foreach (CsMotion motion in motionList)
			{
				if (motion.IsSave())
				{
					byte[] data = motion.Serialize();
					string className = motion.GetType().Name;
					// count grows only for saved motions, so keys run from 0 to n-1 without gaps.
					// For motions A (saved), B (not saved) and C (saved), the keys are "0.A" and
					// "1.C". Load relies on this because it sizes its array by the entry count.
					string saveKey = $"{count++}.{className}";
					motionSaveBuffer[saveKey] = data;
				}
			}
			saveBuffer[strMotion] = motionSaveBuffer.ToByteArray();
		}

		/// <summary>
		/// Stops at the first bad entry. Because the queue is cleared at the start, a failed load
		/// leaves no motions rather than the old ones.
		/// </summary>
		protected bool LoadMotion(SaveBuffer saveBuffer)
		{
			// 現在のモーションをクリア
			ClearMotion();

			byte[] data = saveBuffer[strMotion];
			if (data == null)
			{
				return true;
			}

			// 各モーションをロード
			SaveBuffer motionSaveBuffer = SaveBuffer.FromByteArray(data);
			if (motionSaveBuffer == null)
			{
				return false;
			}
			// Each entry must claim a distinct index below the entry count, so when every entry
			// succeeds every slot is filled exactly once.
			CsMotion[] motions = new CsMotion[motionSaveBuffer.DataBuffer.Count];
			bool result = true;
			foreach (KeyValuePair<string, byte[]> keyValue in motionSaveBuffer.DataBuffer)
			{
				var(index, type) = GetIndexAndType(keyValue.Key, motions);
				if (type == null)
				{
					result = false;
					break;
				}

				CsMotion motion = null;
				try
				{
					// Activator.CreateInstance needs a public parameterless constructor; any
					// exception here becomes a failed load.
					motion = (CsMotion)Activator.CreateInstance(type);
				}
				catch
				{
					motion = null;
				}
				if (motion == null)
				{
					result = false;
					break;
				}

				// Deserialize returns the motion to keep, which replaces the blank instance; null
				// means the data could not be read.
				motion = motion.Deserialize(keyValue.Value);
				if (motion == null)
				{
					result = false;
					break;
				}
				motions[index] = motion;
			}

			// いったんすべてのモーションをクリアし、読み込んだデータを追加
			if (result == true)
			{
				// The motions go in by their saved index, which is their order in the queue at
				// save time.
				MotionPlayer.Clear();
				MotionPlayer.AddRange(motions);
			}

			return result;
		}

		/// <summary>
		/// Rejects entries that are not in "n.Name" form, indexes out of range or already filled,
		/// and type names not found in DalraDor.Motion. A type name containing a dot splits into
		/// more than two parts and is rejected.
		/// </summary>
		private (int, Type) GetIndexAndType(string key, CsMotion[] motions)
		{
			string[] split = key.Split('.');
			if (split.Length != 2)
			{
				return (0, null);
			}

			// 通し番号
			if (!int.TryParse(split[0], out int index))
			{
				return (0, null);
			}
			if (index < 0 || index >= motions.Length || motions[index] != null)
			{
				return (0, null);
			}

			// インスタンス作成
			string typeName = "DalraDor.Motion." + split[1];
			// Without an assembly name, Type.GetType searches only the calling assembly and
			// mscorlib. Passing false makes a missing type return null instead of throwing.
			Type type = Type.GetType(typeName, false);
			if (type == null)
			{
				return (0, null);
			}

			return (index, type);
		}

		/// <summary>
		/// Unlike LoadMotion, this skips bad entries and still lists the rest. Entries rejected by
		/// GetIndexAndType produce no text, and the motions array only serves to reject repeated
		/// indexes.
		/// </summary>
		protected void DebugMotion(SaveBuffer saveBuffer, SaveDebugText text)
		{
			byte[] data = saveBuffer[strMotion];
			if (data == null)
			{
				return;
			}

			// 各モーションをロード
			var motionSaveBuffer = SaveBuffer.FromByteArray(data);
			if (motionSaveBuffer == null)
			{
				text.Add($"[Motion] error");
				return;
			}

			text.Add($"[CsObject : Motion]");
			text.IncrementIndent();
			CsMotion[] motions = new CsMotion[motionSaveBuffer.DataBuffer.Count];
            foreach (KeyValuePair<string, byte[]> keyValue in motionSaveBuffer.DataBuffer)
            {
                var (index, type) = GetIndexAndType(keyValue.Key, motions);
                if (type == null)
                {
                    continue;
                }

                CsMotion motion = null;
                try
                {
                    motion = (CsMotion)Activator.CreateInstance(type);
                }
                catch
                {
                    motion = null;
                }

                if (motion == null)
                {
                    text.Add($"[{keyValue.Key}] インスタンスを作成できません");
                    continue;
                }
				text.Add($"[{keyValue.Key}]");
				text.IncrementIndent();
				if (!motion.DebugDeserialize(keyValue.Value, text))
				{
					text.Add($"展開中にエラーが発生しました");
				}
				text.DecrementIndent();

                motions[index] = motion;
            }
            text.DecrementIndent();
        }

        /// <summary>
        /// These are the save hooks; an override that does not call the base versions drops the
        /// motion queue from saves and loads.
        /// </summary>
        public virtual void OnSaveData(SaveBuffer saveBuffer)
		{
			SaveMotion(saveBuffer);
		}

		public virtual bool OnLoadData(SaveBuffer saveBuffer)
		{
			return LoadMotion(saveBuffer);
		}
		public virtual void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			DebugMotion(saveBuffer, text);
		}

		// セーブするキー
		public virtual List<string> GetSavePackKeys()
		{
			List<string> pack = new List<string>();
			pack.Add(strMotion);
			return (pack);
		}

		/// <summary>
		/// By default there is nothing to do after loading, so this reports success.
		/// </summary>
		public virtual bool OnAfterLoad()
		{
			return true;
		}
	}
}

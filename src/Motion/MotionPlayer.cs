using System.Collections.Generic;
using DalraDor.Status;

namespace DalraDor.Motion
{
	/// <summary>
	/// モーション再生: runs all its motions side by side. Ended one-shot motions are removed; after
	/// Terminate the next Update sets every motion to its end point.
	/// </summary>
	public class MotionPlayer
	{
		public List<CsMotion> MotionList { get; } = new List<CsMotion>();

		/// <summary>
		/// The status set of the owner; motions added from a save or a copy are set to it.
		/// </summary>
		public CommonVisualStatusSet TargetStatusSet { get; set; }

		private bool isTerminate;

		public int MotionCount { get { return MotionList.Count; } }

		/// <summary>
		/// A stop was requested, or no motion is left.
		/// </summary>
		public bool IsTerminate { get { return isTerminate || MotionList.Count == 0; } }

		/// <summary>
		/// Every motion left keeps running past its end point.
		/// </summary>
		public bool IsTerminateOneshot { get { return MotionList.TrueForAll(m => m.IsContinuation); } }

		public bool IsIncludeContinuation { get { return MotionList.Exists(m => m.IsContinuation); } }

		/// <summary>
		/// Advances every motion by the time in seconds.
		/// </summary>
		public void Update(float timeSecond)
		{
			float deltaTime = timeSecond * 1000.0f;
			foreach (var motion in MotionList.ToArray())
			{
				if (isTerminate)
				{
					motion.Terminate();
				}
				else
				{
					motion.Update(deltaTime);
				}
			}
			MotionList.RemoveAll(m => m.IsEnd);
		}

		public void Terminate()
		{
			isTerminate = true;
		}

		public void ClearTerminateFlag()
		{
			isTerminate = false;
		}

		public void Clear()
		{
			MotionList.Clear();
			isTerminate = false;
		}

		public void AddRange(IEnumerable<CsMotion> motions)
		{
			foreach (var motion in motions)
			{
				if (TargetStatusSet != null)
				{
					motion.ChangeTargetStatus(TargetStatusSet);
				}
				MotionList.Add(motion);
			}
		}

		/// <summary>
		/// Takes copies of the other player's motions, working on this player's status set.
		/// </summary>
		public void Copy(MotionPlayer src)
		{
			MotionList.Clear();
			var list = new List<CsMotion>();
			foreach (var motion in src.MotionList)
			{
				list.Add(motion.Clone());
			}
			AddRange(list);
			isTerminate = src.isTerminate;
		}

		public bool SetGraphicMotion(CommonVisualStatusSet status, string[] param)
		{
			return AddMotion(status, param, false);
		}

		public bool SetPlaneMotion(CommonVisualStatusSet status, string[] param)
		{
			return AddMotion(status, param, false);
		}

		/// <summary>
		/// Every motion of the table works on a visual status; none works on a sound's status, so
		/// a sound takes no motion.
		/// </summary>
		public bool SetSoundMotion(global::DalraDor.Sound.SoundStatusSet status, string[] param)
		{
			return false;
		}

		public bool InsertTopGraphicMotion(CommonVisualStatusSet status, string[] param)
		{
			return AddMotion(status, param, true);
		}

		public bool InsertTopPlaneMotion(CommonVisualStatusSet status, string[] param)
		{
			return AddMotion(status, param, true);
		}

		private bool AddMotion(CommonVisualStatusSet status, string[] param, bool top)
		{
			var motion = SingletonClass<MotionTable>.Instance.Create(status, param);
			if (motion == null)
			{
				return false;
			}
			if (top)
			{
				MotionList.Insert(0, motion);
			}
			else
			{
				MotionList.Add(motion);
			}
			return true;
		}
	}
}

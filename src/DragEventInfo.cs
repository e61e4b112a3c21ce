using System;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// シーンに入れるドラッグイベント情報
	/// </summary>
	public class DragEventInfo
	{
		public DragButtonID ID { get; private set; }

		/// <summary>
		/// ドラッグイベント
		/// </summary>
		public event EventHandler<DragEventArgs> DragEvent;

		/// <summary>
		/// ドラッグ引数
		/// </summary>
		public DragEventArgs eventArgs { get; private set; }

		/// <summary>
		/// ドラッグ中か
		/// </summary>
		public bool IsDragging
		{
			get
			{
				return this.eventArgs.IsDragging;
			}
		}

		/// <summary>
		/// ドラッグ情報
		/// </summary>
		public DragEventInfo(DragButtonID dragButtonID)
		{
			ID = dragButtonID;
			eventArgs = new DragEventArgs(dragButtonID);
		}

		/// <summary>
		/// ドラッグ開始
		/// </summary>
		public void StartEvent(Vector2 position)
		{
			this.eventArgs.SetStart(position);
			// DragEvent throws if no handler is attached.
			DragEvent(this, this.eventArgs);
			// Switches to Move right after the Start notification, so the next frame is handled by
			// the move branch.
			this.eventArgs.SetMove(position);
		}
		/// <summary>
		/// ドラッグ移動
		/// </summary>
		public void MoveEvent(Vector2 position)
		{
			// Handlers are only notified when the position changes, but the frame count grows
			// every frame.
			if (this.eventArgs.NowPosition != position)
			{
				this.eventArgs.SetMove(position);
				DragEvent(this, this.eventArgs);
			}

			this.eventArgs.CountUpFrame();
		}
		/// <summary>
		/// ドラッグ終了
		/// </summary>
		public void EndEvent()
		{
			this.eventArgs.SetEnd();
			DragEvent(this, this.eventArgs);
			// Back to None so a new press can start another drag.
			this.eventArgs.SetNone();
		}
	}

	/// <summary>
	/// ドラッグイベント引数
	/// </summary>
	public class DragEventArgs : EventArgs
	{
		public enum EventType
		{
			None,
			Start,
			Move,
			End,
		}

		public DragButtonID ID { get; private set; }

		public EventType Type { get; private set; }

		/// <summary>
		/// 開始位置
		/// </summary>
		public Vector2 StartPosition { get; private set; }

		/// <summary>
		/// 現在位置
		/// </summary>
		public Vector2 NowPosition { get; private set; }

		/// <summary>
		/// 移動距離
		/// </summary>
		public Vector2 DeltaPosition
		{
			get
			{
				// Total movement since the drag began, not per-frame movement.
				return this.NowPosition - this.StartPosition;
			}
		}

		/// <summary>
		/// ドラッグ中のフレーム数
		/// </summary>
		public int DragFrameCount { get; private set; }

		/// <summary>
		/// ドラッグ中か
		/// </summary>
		public bool IsDragging
		{
			get
			{
				var type = this.Type;
				switch (type)
				{
					case EventType.Start:
					case EventType.Move:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// ドラッグ引数
		/// </summary>
		public DragEventArgs(DragButtonID id)
		{
			this.ID = id;
			this.Type = EventType.None;
		}

		/// <summary>
		/// ドラッグ開始設定
		/// </summary>
		public void SetStart(Vector2 position)
		{
			this.StartPosition = position;
			this.NowPosition = position;
			this.DragFrameCount = 0;
			this.Type = EventType.Start;
		}

		/// <summary>
		/// ドラッグ移動中設定
		/// </summary>
		public void SetMove(Vector2 position)
		{
			this.NowPosition = position;
			this.Type = EventType.Move;
		}
		/// <summary>
		/// ドラッグ終了設定
		/// </summary>
		public void SetEnd()
		{
			this.Type = EventType.End;
		}
		/// <summary>
		/// ドラッグしていない設定
		/// </summary>
		public void SetNone()
		{
			this.Type = EventType.None;
		}

		/// <summary>
		/// ドラッグ中のフレーム数をカウントアップ
		/// </summary>
		public void CountUpFrame()
		{
			this.DragFrameCount++;
		}
	}
}

/*
 * Runs a slider whose knob is this button's own image, moved along a track sized by the POS2
 * image, and converts the knob position to and from an integer step. SetInitializeParam records
 * the track size, and Initialize derives the direction, hit area and travel from it. The button
 * manager drives ChangeButtonStatus, which pulls the knob under the cursor on press and snaps it
 * to a step on release, and Update, which follows a drag. SCRL_P fires when the step changes, and
 * FOCUS or UNFOCUS when hovering starts or stops.
 */
using System;
using UnityEngine;

using DalraDor.Platform.Unity;


namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// ButtonObject(スクロールバー)管理クラス.
	/// </summary>
	internal class FeScriptObjectSlider : FeScriptObjectButton
	{
		private Vector2 movementRange = Vector2.zero;

		//ドラッグ中
		private bool IsDrag = false;

		//ドラッグ移動範囲
		private int rangeMin = 0;
		/// <summary>
		/// Only |rangeMax - rangeMin| is used. Positions run from 0 to that count and rangeMin is
		/// never added, so GetPosition and SetPosition work on that 0-based scale.
		/// </summary>
		private int rangeMax = 0;

		private Rect moveArea;					// スクロールの移動エリア
		private Rect sliderArea;

		private Direction direction = Direction.Horizontal;

		private int currentPosition = 0;		// 現在の位置
		/// <summary>
		/// This is the last step reported to the script; CallHandler compares against it, so SCRL_P
		/// fires once per step change.
		/// </summary>
		private int beforePosition = 0;			// 前回の位置

		// ドラッグ移動量計算用偏差
		private Vector2 posDragStartCursor;		// マウス・ドラッグスタート時ポジション
		private Vector2 posDragStartButton;		// ボタン・ドラッグスタート時ポジション

		private enum Direction
		{
			Horizontal,			// 横方向
			Virtical,			// 縦方向
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="manager"></param>
		/// <param name="id"></param>
		public FeScriptObjectSlider(FeScriptObjectManager manager, int id)
			: base(manager, id)
		{
			objectType = ObjectType.SLIDER;
		}

		/// <summary>
		/// 初期化パラメータを追加する.
		/// </summary>
		/// <param name="head"></param>
		/// <param name="param"></param>
		public override void SetInitializeParam(System.Collections.Generic.List<InitializeHead> head,
			System.Collections.Generic.List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);

			for(int i=0; i<head.Count && i<param.Count; i++)
			{
				string outFilename;
				int outID;

				if(head[i] == InitializeHead.POS2 && objectManager.GetFilenameAndID(param[i].paramString, out outFilename, out outID))
				{
					movementRange = this.scriptPlayer.GetImageSize(outFilename, outID);
				}
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			// Image ids 0 to 3 map to themselves; ChangeButtonStatus shows 0 when idle, 2 on hover
			// and 3 while pressed.
			if (this.idMap == null)
			{
				this.idMap = new System.Collections.Generic.Dictionary<int, int>();
			}
			this.idMap.Clear();
			this.idMap.Add(0, 0);
			this.idMap.Add(1, 1);
			this.idMap.Add(2, 2);
			this.idMap.Add(3, 3);

			SetCurrentID(0, false);
			ChangeID(false);

			//スライダの移動範囲を探す
			this.sliderArea = new Rect(this.Status.Position, movementRange);
			if (movementRange.x >= movementRange.y)
			{
				this.direction = Direction.Horizontal;
				movementRange.x -= this.Size.x;
			}
			else
			{
				this.direction = Direction.Virtical;
				movementRange.y -= this.Size.y;
			}
			this.moveArea = new Rect(this.Status.Position, movementRange);
		}

		/// <summary>
		/// Objectの更新.
		/// </summary>
		/// <param name="deltaTime"></param>
		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			if (this.IsDrag)
			{
				// The knob follows only the cursor's travel along the axis since the press,
				// keeping its grab offset; the other axis stays at the knob's start value.
				Vector2 a = this.buttonManager.GetMousePos() - this.posDragStartCursor;
				Vector2 d = this.posDragStartButton;
				if (this.direction == Direction.Horizontal)
				{
					d.x += a.x;
				}
				else
				{
					d.y += a.y;
				}
				this.SetSliderPosition(d);
				CallHandler();
			}
		}

		/// <summary>
		/// ボタンの状態を変更する.
		/// </summary>
		/// <param name="status"></param>
		public override void ChangeButtonStatus(ButtonStatus status)
		{
			switch(status)
			{
				// 範囲外にマウスがある
				case ButtonStatus.Normal:
					SetCurrentID(0, false);
					ChangeID(false);
					CallFocusHandler(false);
					break;

				// 範囲内にマウスがある
				case ButtonStatus.Active:
					SetCurrentID(2, false);
					ChangeID(false);
					CallFocusHandler(true);
					break;

				// 範囲内でクリックされた
				case ButtonStatus.PrePush:
					buttonManager.IsLockActive = true;
					IsDrag = true;
					SetCurrentID(3, false);
					ChangeID(false);
					this.posDragStartCursor = buttonManager.GetMousePos();
					Vector2 vector = this.Status.Position;
					if (this.direction == Direction.Horizontal)
					{
						// On press, the knob jumps so that its centre sits under the cursor,
						// clamped into the track, and the drag starts from that clamped position.
						// Pressing at 150 with a 20 pixel knob places its edge at 140.
						vector.x = this.posDragStartCursor.x - this.Size.x * 0.5f;
					}
					else
					{
						vector.y = this.posDragStartCursor.y - this.Size.y * 0.5f;
					}
					SetSliderPosition(vector);
					this.posDragStartButton = this.Status.Position;
					CallHandler();
					break;

				// リリースされた
				case ButtonStatus.Release:
					buttonManager.IsLockActive = false;
					this.IsDrag = false;
					// Release snaps the knob onto the pixel position of the current step, so it
					// never rests between steps.
					SetSliderPositionFromParam();
					SetCurrentID(0, false);
					ChangeID(false);
					break;

				// 範囲内でクリックされている
				case ButtonStatus.Push:
					//ドラッグ
					break;
			}
		}

		//スライダー位置を更新
		private void SetSliderPosition(Vector2 pos)
		{
			float position;
			if (direction == Direction.Horizontal)
			{
				if (pos.x > moveArea.xMax)
				{
					pos.x = moveArea.xMax;
				}
				else if (pos.x < moveArea.xMin)
				{
					pos.x = moveArea.xMin;
				}
				position = pos.x;
			}
			else
			{
				if (pos.y > moveArea.yMax)
				{
					pos.y = moveArea.yMax;
				}
				else if (pos.y < moveArea.yMin)
				{
					pos.y = moveArea.yMin;
				}
				position = pos.y;

			}

			Status.Position = pos;

			ApplyStatus();

			currentPosition = GetParamFromSliderPosition(position);
		}

		/// <summary>
		/// 範囲を設定する.
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public void SetRange(int min, int max)
		{
			rangeMin = min;
			rangeMax = max;
		}

		/// <summary>
		/// 位置を設定する.
		/// </summary>
		/// <param name="pos"></param>
		public void SetPosition(int pos)
		{
			// Setting beforePosition too means this move never fires SCRL_P. Values outside 0 to
			// count are kept as given, but the knob is pinned to the track ends.
			currentPosition = pos;
			beforePosition = pos;
			SetSliderPositionFromParam();
		}

		/// <summary>
		/// 位置を取得する.
		/// </summary>
		/// <returns></returns>
		public int GetPosition()
		{
			return currentPosition;
		}

		/// <summary>
		/// バウンディングボックスの更新.
		/// </summary>
		protected override void ChangeBoundingBox()
		{
			FeScriptObjectPlane fsObjPlane = Plane as FeScriptObjectPlane;
			buttonManager.SetAttachPlane(objectID, fsObjPlane);
			// The hit area is the whole track, so a press anywhere on it reaches PrePush and pulls
			// the knob there.
			buttonManager.SetPosition(objectID, new Vector2(sliderArea.x, sliderArea.y));
			buttonManager.SetSize(objectID, new Vector2(sliderArea.width, sliderArea.height));
		}

		/// <summary>
		/// スライダーの位置から、パラメータに変換する.
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		private int GetParamFromSliderPosition(float position)
		{
			float endPos, startPos;
			if(direction == Direction.Horizontal)
			{
				startPos = moveArea.xMin;
				endPos = moveArea.xMax;
			} else
			{
				startPos = moveArea.yMin;
				endPos = moveArea.yMax;
			}
			position -= startPos;
			float area = Math.Abs(endPos - startPos);
			float thresholdValue;
			int barAreaCount = Math.Abs(rangeMax - rangeMin);

			// Rounds to the nearest step: with 180 pixels and a range of 10, each step is 18 and
			// thresholds start at 9, so a knob at 100 pixels gives step 6. The result is capped at
			// the range, and a zero range returns 0 because the loop never runs.
			area /= barAreaCount;
			thresholdValue = area * 0.5f;

			int order;
			for(order=0; order<barAreaCount; order++)
			{
				if(position < thresholdValue)
				{
					break;
				}
				thresholdValue += area;
			}
			return order;
		}

		/// <summary>
		/// ウィンドウサイズなどの変更にあわせて、現在の位置を更新する.
		/// </summary>
		private void SetSliderPositionFromParam()
		{
			float endPos;
			float startPos;
			if(direction == Direction.Horizontal)
			{
				startPos = moveArea.xMin;
				endPos = moveArea.xMax;
			} else
			{
				startPos = moveArea.yMin;
				endPos = moveArea.yMax;
			}
			float area = Math.Abs(endPos - startPos);
			int barAreaCount = Math.Abs(this.rangeMax - this.rangeMin);
			float param;
			if(currentPosition <= 0)
			{
				param = 0f;
			} else if(currentPosition >= barAreaCount)
			{
				param = area;
			} else
			{
				// This is the inverse of the step mapping: step 6 of 10 over 180 pixels lands at
				// 108, and values outside the range pin to either end.
				param = area * currentPosition / barAreaCount;
			}
			Vector2 val = this.Status.Position;
			if(this.direction == Direction.Horizontal)
			{
				val.x = param + this.moveArea.xMin;
			}
			else
			{
				val.y = param + this.moveArea.yMin;
			}
			this.Status.Position = val;
			ApplyStatus();
		}

		/// <summary>
		/// 座標が変化したらHandlerを呼び出し.
		/// </summary>
		private void CallHandler()
		{
			if (beforePosition != currentPosition)
			{
				string handler = objectName + ".SCRL_P";
				if (handler != null)
				{
					this.objectManager.scriptPlayer.CallHandler(handler, this, objectDim, null);
				}
				beforePosition = currentPosition;
			}
		}

		/// <summary>
		/// オンフォーカスイベント発行.
		/// </summary>
		/// <param name="focus"></param>
		private void CallFocusHandler(bool focus)
		{
			string handler;
			if(focus)
			{
				handler = objectName + ".FOCUS";
			} else
			{
				handler = objectName + ".UNFOCUS";
			}
			if(handler != null)
			{
				this.objectManager.scriptPlayer.CallHandler(handler, this, objectDim, null);
			}
		}

		/// <summary>
		/// スリープする.
		/// </summary>
		public override void Sleep()
		{
			base.Sleep();
		}

		/// <summary>
		/// スリープを解除する.
		/// </summary>
		public override void Resume()
		{
			base.Resume();
		}
	}
}

/*
 * Draws a scrollbar slider made of a top cap, a stretched middle and a bottom cap, with one image
 * row per visual state, and maps the slider's pixel offset to and from a line index.
 * SetInitializeParam reads the track size, and Initialize derives the direction and lengths from
 * it and registers the hit area. SetRange and SetPosition then resize and place the slider; both
 * touch the slider images, so they need Initialize first. The button manager drives
 * ChangeButtonStatus for presses and page jumps and Update for drags, and both paths call the
 * SCRL_P script handler when the line changes.
 */
using System;
using UnityEngine;

using DalraDor.File;
using DalraDor.Platform;
using DalraDor.Platform.Unity;
using DalraDor.Utility;


namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// ButtonObject(スライダー型スクロールバー)管理クラス.
	/// </summary>
	internal class FeScriptObjectScroll2 : FeScriptObjectButton
	{
		//==================================================
		// variable
		//==================================================
		//操作可能な範囲（座標）
		private Vector2 movementRange = Vector2.zero;
		//ボタン全体のサイズ（スクロールバーの位置を決めるのに利用）
		private Vector2 buttonSize = Vector2.zero;

		//非表示時の背景画像のサイズ
		private Vector2[] sizePattern = new Vector2[4];

		//画面中央を原点とした位置をずらす
		private Vector2 areaShift = SingletonClass<SystemData>.Instance.ScreenResolution * 0.5f;

		//描画オブジェクト
		private CsGraphicAtrasTexture[,] csGraphicBar = new CsGraphicAtrasTexture[4, 4];

		//ドラッグ中
		private bool IsDrag = false;
		//ドラッグ移動範囲（最大値）
		private int rangeMin = 0;
		/// <summary>
		/// Only the distance |rangeMax - rangeMin| is used, as the total line count.
		/// currentPosition is stored relative to rangeMin, so with a range of 100 to 140,
		/// SetPosition(115) stores 15 and GetPosition returns 115 again.
		/// </summary>
		private int rangeMax = 0;

		//1頁に含まれる要素数
		private int countPerPage = 0;

		//現在のスクロールバー位置
		private int currentPosition = 0;

		//スライダー移動範囲
		private float currentImagePosition = 0;
		//スクロールバーの中央部分の伸ばせる限度
		private float barLengthOriginal = 0;
		// スクロールバー全体の長さ
		private float barLength = 0;
		// スクロールバーの最長の長さ
		private float barLengthMax = 0;
		//スクロールバー最小のエリア
		private float enableMoveAreaMin = 0;
		//スクロールバー最大のエリア
		private float enableMoveAreaMax = 0;
		//移動不可能なエリア
		private float underLength = 0;

		//スクロールバーの移動エリア
		private Rect moveArea;
		//スライダー
		private Rect barArea;

		//スクロールバー方向
		private Direction direction = Direction.Horizontal;

		//ドラッグスタート時ポジション
		private Vector2 posDragStartCursor = Vector2.zero;
		private Vector2 posDragStartButton = Vector2.zero;
		//ドラッグスタート時、スライダー位置
		private Vector2 dragStartBarPosition = Vector2.zero;

		//スクロールバー状態
		private BarStatus currentStatus = BarStatus.Normal;

		//一回のスライド？
		private bool moveDone = false;

		private enum Direction
		{
			Horizontal,			// 横方向
			Virtical,			// 縦方向
		}

		//スクロールバー位置
		private enum BarImageIndex
		{
			/// <summary>
			/// These indexes are the columns of csGraphicBar and the last two digits of each image
			/// id. sizePattern holds the sizes of ids 0 to 3, the Normal-state parts, in this same
			/// order.
			/// </summary>
			Center,				// スライダー
			Top,				// 上部分
			Bottom,				// 下部分
			CenterMark,			// かるーせる時の中心座標
		}

		/// <summary>
		/// These are the rows of csGraphicBar and the hundreds digit of the image ids, so Push uses
		/// ids 300 to 303. ChangeStatus shows only the row matching the status.
		/// </summary>
		private enum BarStatus
		{
			Normal,			// ノーマル
			Disable,		// 表示はされているが不可能
			Active,			// フォーカスが当たっている
			Push,			// 押された
		}

		//押された座標
		private enum ClickPos
		{
			BarUp,		//スクロールバーの上側
			Bar,		//スクロールバー押した
			BarBottom,	//スクロールバーの下側
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="manager"></param>
		/// <param name="id"></param>
		public FeScriptObjectScroll2(FeScriptObjectManager manager, int id)
			: base(manager, id)
		{
			objectType = ObjectType.SCROLL2;
		}

		/// <summary>
		/// オブジェクトを削除する.
		/// </summary>
		public override void Dispose()
		{
			// Frees the layer, the base object, the button registration made in Initialize and
			// then all 16 slider images. Null entries are skipped, so this also runs when
			// LoadImage never did.
			if (null != csObject)
			{
				csObject.Dispose();
				csObject = null;
			}

			base.Dispose();

			buttonManager.EraseButton(objectID);

			if (null != csGraphicBar)
			{
				for (int i = 0; i < 4; i++)
				{
					for (int j = 0; j < 4; j++)
					{
						if (null != csGraphicBar[i, j])
						{
							csGraphicBar[i, j].Dispose();
						}
					}
				}
			}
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

			for (int i = 0; i < head.Count && i < param.Count; i++)
			{
				string outFilename;
				int outID;

				if (head[i] == InitializeHead.POS2 && objectManager.GetFilenameAndID(param[i].paramString, out outFilename, out outID))
				{
					// Vector2 is a value type, so buttonSize keeps the full track size after
					// CalcMaxBarLength shrinks movementRange by the cap lengths. ChangeBoundingBox
					// uses it as the hit area.
					movementRange = this.scriptPlayer.GetImageSize(outFilename, outID);

					// ボタンの大きさを移動可能大きさで決めておく(ここ適当)
					buttonSize = movementRange;
				}
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public override void Initialize()
		{
			//空オブジェクト登録
			CsLayer csLayer = new CsLayer();
			this.csObject = csLayer;
			csLayer.LayerGameObject.gameObject.name = finalObjectName ?? "";

			//画像読み込み
			LoadImage();

			//スクロールバーの移動範囲を探す
			if (movementRange.x >= movementRange.y)
			{
				direction = Direction.Horizontal;
			}
			else
			{
				direction = Direction.Virtical;
			}

			//横横縦横
			GetOriginalPatternSize();

			//スクロールバーの最大幅を求める
			CalcMaxBarLength();

			//登録
			buttonManager.AddButton(objectID, finalObjectName, Priority, this);

			Enable(IsEnable);

			SetPriority();

			ChangePlane();

			//Normal状態に
			ChangeStatus(BarStatus.Normal);

			SetSliderPosition();

			ApplyStatus();

			UpdateBoundingBox = true;
		}

		/// <summary>
		/// 画像読み込み
		/// </summary>
		private void LoadImage()
		{
			AtxImage atxImage = scriptPlayer.GetImage(File);
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					// Row i is a BarStatus and column j a BarImageIndex, and the image id inside
					// File is i * 100 + j, so the Active top cap is id 201.
					csGraphicBar[i, j] = new CsGraphicAtrasTexture();
					csGraphicBar[i, j].SetStencil(10);
					csGraphicBar[i, j].ReadFile(atxImage, File, i * 100 + j);
					csGraphicBar[i, j].UpdateKeyName(string.Format("{0}[{1},{2}]", finalObjectName, i, j));

					//アンカー値座標値補正
					Vector2 anchor = csGraphicBar[i, j].GetImageAnchor();
					csGraphicBar[i, j].SetStatusAnchor(anchor);
				}
			}

			// 広さが無限になることはないので、PointFilterに
			for (int i = 0; i < 4; i++)
			{
				// Only column 0, the middle part that AdjustCenterBarScale stretches, gets this
				// material, in every state row.
				csGraphicBar[i, 0].SetCustomMaterial("AtxImageMaterialPoint");
			}
		}

		/// <summary>
		/// 優先度を変更する.
		/// </summary>
		protected override void ChangePlane()
		{
			if (Plane != null)
			{
				FeScriptObjectPlane fsObjPlane = Plane as FeScriptObjectPlane;
				if (fsObjPlane != null)
				{
					for (int i = 0; i < 4; i++)
					{
						for (int j = 0; j < 4; j++)
						{
							CsPlane csPlane = fsObjPlane.GetPlane() as CsPlane;
							if (csPlane != null)
							{
								csGraphicBar[i, j].SetLinkPlane(csPlane);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Objectの更新.
		/// </summary>
		/// <param name="deltaTime"></param>
		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			if (IsDrag)
			{
				if (buttonManager.IsMouseMove())
				{
					// subPos is the grab offset between the cursor and the slider start at press
					// time, so the slider moves by the cursor's travel. Pressing 10 pixels into a
					// slider at 50 and moving the cursor to 90 puts the slider start at 80.
					Vector2 subPos = this.posDragStartCursor - this.dragStartBarPosition;
					Vector2 newPos = buttonManager.GetMousePos() - subPos;
					this.SetSliderPosition(newPos);

					// The offset is turned back into a line, and the script is told only when that
					// line changes, not on every pixel.
					int newCurrentPosition = GetLineFromBar();
					if (this.currentPosition != newCurrentPosition)
					{
						this.currentPosition = newCurrentPosition;

						CallHandler();
					}
				}
				else
				{
					// The cursor leaving the layer also ends the drag here, not only Release.
					IsDrag = false;
					ChangeStatus(BarStatus.Normal);
				}
			}
		}

		/// <summary>
		/// ボタンの状態を変更する.
		/// </summary>
		/// <param name="status"></param>
		public override void ChangeButtonStatus(ButtonStatus status)
		{
			switch (status)
			{
				// 範囲外にマウスがある
				case ButtonStatus.Normal:
					// Clearing moveDone here and in Release re-arms the PrePush cases; each of
					// them runs at most once while moveDone is set.
					moveDone = false;
					ChangeStatus(BarStatus.Normal);
					break;

				// 範囲内にマウスがある
				case ButtonStatus.Active:
					ChangeStatus(BarStatus.Active);
					break;

				// 範囲内でクリックされた
				case ButtonStatus.PrePush:
					{
						ClickPos clickPlace = CheckClickPlace(buttonManager.GetMousePos());
						int oldPosition = currentPosition;

						switch (clickPlace)
						{
							case ClickPos.Bar:
								if (moveDone == false)
								{
									buttonManager.IsLockActive = true;

									IsDrag = true;
									this.posDragStartCursor = buttonManager.GetMousePos();
									this.dragStartBarPosition.x = barArea.x;
									this.dragStartBarPosition.y = barArea.y;

									ChangeStatus(BarStatus.Push);
									moveDone = true;
								}
								break;

							case ClickPos.BarUp:
								if (moveDone == false)
								{
									buttonManager.IsLockActive = true;

									currentPosition -= countPerPage;
									if (this.currentPosition < 0)
									{
										this.currentPosition = 0;
									}

									SetBarPosisionFromLine();
									moveDone = true;
								}
								break;
							case ClickPos.BarBottom:
								if (moveDone == false)
								{
									buttonManager.IsLockActive = true;

									currentPosition += countPerPage;
									int length = Math.Abs(rangeMax - rangeMin);
									if (currentPosition > length)
									{
										currentPosition = length;
									}

									SetBarPosisionFromLine();
									moveDone = true;
								}
								break;
						}

						//ポジションが変わったら
						if (currentPosition != oldPosition)
						{
							CallHandler();
							break;
						}
					}
					break;

				// リリースされた
				case ButtonStatus.Release:
					buttonManager.IsLockActive = false;
					IsDrag = false;
					moveDone = false;
					// This recomputes only the slider length and middle scale; the slider is not
					// moved, so after a drag it stays at the pixel offset where it was dropped.
					SetSliderPositionFromParam();
					ChangeStatus(BarStatus.Normal);
					break;

				// 範囲内でクリックされている
				case ButtonStatus.Push:
					//ドラッグ
					break;
			}
		}

		/// <summary>
		/// スクロールバーの状態変化.
		/// </summary>
		/// <param name="status"></param>
		private void ChangeStatus(BarStatus status)
		{
			// Shows the row for the new status, following Status.IsDisplay, and hides the other
			// three rows. ApplyStatus and ApplyMotionStatus call this again so visibility follows
			// their changes.
			for (int i = 0; i < 4; i++)
			{
				if (i != (int)status)
				{
					for (int j = 0; j < 4; j++)
					{
						csGraphicBar[i, j].SetStatusDisplay(false);
					}
				}
				else
				{
					for (int j = 0; j < 4; j++)
					{
						csGraphicBar[i, j].SetStatusDisplay(this.Status.IsDisplay);
					}
				}
			}

			UpdateAllBarStatus();

			currentStatus = status;
		}

		/// <summary>
		/// オブジェクトのステータスを適用.
		/// </summary>
		public override void ApplyStatus()
		{
			base.ApplyStatus();

			ChangeStatus(currentStatus);
		}

		/// <summary>
		/// モーションステータスを設定する.
		/// </summary>
		/// <returns></returns>
		protected override bool ApplyMotionStatus()
		{
			bool returnvalue = base.ApplyMotionStatus();

			if (returnvalue)
			{
				ChangeStatus(currentStatus);
			}

			return returnvalue;
		}

		/// <summary>
		/// Objectの優先度を設定する
		/// </summary>
		public override void SetPriority()
		{
			for (int i = 0; i < 4; ++i)
			{
				for (int j = 0; j < 4; ++j)
				{
					csGraphicBar[i, j].SetRenderingOrder((int)Priority + j);
				}
			}
		}

		/// <summary>
		/// スライダー位置を更新.
		/// </summary>
		private void SetSliderPosition()
		{
			//かるーせるの幅計算
			CalcBarLength();

			//中央バーのサイズ計算
			AdjustCenterBarScale();

			//スクロールバー位置設定
			SetBarPosisionFromLine();
		}

		/// <summary>
		/// スライダー位置を更新.
		/// </summary>
		/// <param name="pos"></param>
		private void SetSliderPosition(Vector2 pos)
		{
			switch (direction)
			{
				case Direction.Horizontal:
					this.currentImagePosition = pos.x - moveArea.xMin;
					break;
				case Direction.Virtical:
					this.currentImagePosition = pos.y - moveArea.yMin;
					break;
			}

			if (this.currentImagePosition < enableMoveAreaMin)
			{
				this.currentImagePosition = enableMoveAreaMin;
			}
			if (this.currentImagePosition > enableMoveAreaMax)
			{
				this.currentImagePosition = enableMoveAreaMax;
			}

			SetBarPosision();
		}

		/// <summary>
		/// スクロールバーの表示位置を更新.
		/// </summary>
		private void SetBarPosisionFromLine()
		{
			int lineCount = Math.Abs(rangeMax - rangeMin);
			lineCount -= countPerPage;

			if (this.currentPosition <= 0)
			{
				this.currentPosition = 0;
				this.currentImagePosition = 0;
			}
			else if (this.currentPosition >= lineCount)
			{
				this.currentPosition = lineCount;
				this.currentImagePosition = barLengthMax - barLength - underLength;
			}
			else
			{
				float calc = (barLengthMax - barLength - underLength) * 100;
				calc /= lineCount;
				calc *= this.currentPosition;

				this.currentImagePosition = calc / 100;
			}

			SetBarPosision();
		}

		/// <summary>
		/// スクロールバーの表示位置を更新.
		/// </summary>
		private void SetBarPosision()
		{
			// Lays the parts end to end along the axis, starting from Status.Position plus the
			// offset: top cap, then the middle of length barLength, then the bottom cap, for all
			// four state rows. barArea becomes their bounding rectangle for CheckClickPlace.
			Vector2 drawPos = (Vector2)this.Status.Position;

			switch (direction)
			{
				case Direction.Horizontal:
					drawPos.x += currentImagePosition;

					for (int i = 0; i < 4; i++)
					{
						csGraphicBar[i, (int)BarImageIndex.Top].SetStatusPosition(drawPos);
					}

					barArea = new Rect(drawPos, sizePattern[(int)BarImageIndex.Top]);

					drawPos.x += sizePattern[(int)BarImageIndex.Top].x;

					for (int i = 0; i < 4; i++)
					{
						csGraphicBar[i, (int)BarImageIndex.Center].SetStatusPosition(drawPos);
					}
					UnionRect(ref barArea, new Rect(drawPos, new Vector2(barLength, sizePattern[(int)BarImageIndex.Center].y)));

					drawPos.x += barLength;

					for (int i = 0; i < 4; i++)
					{
						csGraphicBar[i, (int)BarImageIndex.Bottom].SetStatusPosition(drawPos);
					}
					UnionRect(ref barArea, new Rect(drawPos, sizePattern[(int)BarImageIndex.Bottom]));

					drawPos.x += sizePattern[(int)BarImageIndex.Bottom].x;
					break;
				case Direction.Virtical:
					drawPos.y += currentImagePosition;

					for (int i = 0; i < 4; i++)
					{
						csGraphicBar[i, (int)BarImageIndex.Top].SetStatusPosition(drawPos);
					}

					barArea = new Rect(drawPos, sizePattern[(int)BarImageIndex.Top]);

					// Vertically, the middle starts one pixel inside the top cap. The +1 below
					// puts the bottom cap back at top height + barLength, the same spacing as
					// horizontal.
					drawPos.y += sizePattern[(int)BarImageIndex.Top].y - 1;

					for (int i = 0; i < 4; i++)
					{
						csGraphicBar[i, (int)BarImageIndex.Center].SetStatusPosition(drawPos);
					}
					UnionRect(ref barArea, new Rect(drawPos, new Vector2(sizePattern[(int)BarImageIndex.Center].x, barLength)));

					drawPos.y += barLength + 1;

					for (int i = 0; i < 4; i++)
					{
						csGraphicBar[i, (int)BarImageIndex.Bottom].SetStatusPosition(drawPos);
					}
					UnionRect(ref barArea, new Rect(drawPos, sizePattern[(int)BarImageIndex.Bottom]));

					drawPos.y += sizePattern[(int)BarImageIndex.Bottom].y;
					break;
			}

			UpdateAllBarStatus();
		}

		/// <summary>
		/// ひとまとめにできる矩形を求める.
		/// </summary>
		/// <param name="dst"></param>
		/// <param name="src"></param>
		private void UnionRect(ref Rect dst, Rect src)
		{
			// Grows dst to cover src. Each edge setter of Rect keeps the opposite edge in place,
			// so the four checks do not interfere with each other.
			if (dst.xMin > src.xMin)
			{
				dst.xMin = src.xMin;
			}
			if (dst.yMin > src.yMin)
			{
				dst.yMin = src.yMin;
			}
			if (dst.xMax < src.xMax)
			{
				dst.xMax = src.xMax;
			}
			if (dst.yMax < src.yMax)
			{
				dst.yMax = src.yMax;
			}
		}

		/// <summary>
		/// 全バー情報の更新.
		/// </summary>
		private void UpdateAllBarStatus()
		{
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					csGraphicBar[i, j].UpdateStatus();
					csGraphicBar[i, j].Invalidate(csGraphicBar[i, j].Status);
				}
			}
		}

		/// <summary>
		/// 範囲を設定する.
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public void SetRange(int min, int max, int wndsize)
		{
			// wndsize is the page size in lines. The slider is resized and placed from the current
			// line at once, which needs the graphics created in Initialize.
			rangeMin = min;
			rangeMax = max;
			countPerPage = wndsize;

			SetSliderPosition();
		}

		/// <summary>
		/// 位置を設定する.
		/// </summary>
		/// <param name="pos"></param>
		public void SetPosition(int pos)
		{
			currentPosition = pos - rangeMin;

			SetBarPosisionFromLine();
		}

		/// <summary>
		/// 位置を取得する.
		/// </summary>
		/// <returns></returns>
		public int GetPosition()
		{
			return currentPosition + rangeMin;
		}

		/// <summary>
		/// バウンディングボックスの更新.
		/// </summary>
		protected override void ChangeBoundingBox()
		{
			FeScriptObjectPlane fsObjPlane = Plane as FeScriptObjectPlane;
			buttonManager.SetAttachPlane(objectID, fsObjPlane);
			// The hit area is the whole track at the POS2 size, not just the slider, so presses
			// beside the slider page through it.
			buttonManager.SetPosition(objectID, this.Status.Position);
			buttonManager.SetSize(objectID, buttonSize);
		}

		/// <summary>
		/// スクロールバーの位置から、パラメータに変換する.
		/// パラメータというか、設定しているWindSizeとあわせると行数になる.
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		private int GetParamFromSliderPosition(float pos)
		{
			float max, min;

			//スクロールバーの位置
			if (direction == Direction.Horizontal)
			{
				min = moveArea.xMin;
				max = moveArea.xMax;
			}
			else
			{
				min = moveArea.yMin;
				max = moveArea.yMax;
			}

			//移動できる移動量 (0からの位置)
			//クリックしたポジションを0からの位置に変更
			pos -= min;
			//移動できる全体の距離を求める
			float area = Math.Abs(max - min);

			float order, thresholdValue;

			//取りうる値のから移動できる単位時間を求める
			int count = Math.Abs(rangeMax - rangeMin);
			area = area / count;

			thresholdValue = area * 0.5f;

			//設定しているウインドウサイズは無視している！

			//取りうる値を一つずつ見ていって、いまいるポジションは
			//何個目のところかを見る
			for (order = 0; order < count; order++)
			{
				if (pos < thresholdValue)
				{
					break;
				}
				thresholdValue += area;
			}

			return (int)order;
		}

		/// <summary>
		/// ウィンドウサイズなどの変更にあわせて、現在の位置を更新する.
		/// </summary>
		private void SetSliderPositionFromParam()
		{
			CalcBarLength();

			//中央バーのサイズ更新
			AdjustCenterBarScale();
		}

		/// <summary>
		/// 中央バーの大きさを変える(一旦放置).
		/// </summary>
		private void AdjustCenterBarScale()
		{
			Vector3 scale = Vector3.one;
			// The barLengthMax terms cancel, so the scale is (barLength + 6) / barLengthOriginal:
			// a 50 pixel middle over an 8 pixel source image gives 7. The scale is set both in the
			// status and directly on the transform.
			float length = (barLength + 6) / barLengthMax * (barLengthMax / barLengthOriginal);
			if (direction == Direction.Horizontal)
			{
				scale.x = length;
			}
			else
			{
				scale.y = length;
			}

			for (int i = 0; i < 4; i++)
			{
				csGraphicBar[i, (int)BarImageIndex.Center].SetStatusScale(scale);
				csGraphicBar[i, (int)BarImageIndex.Center].GraphicBaseGameObject.transform.localScale = scale;
			}
		}

		/// <summary>
		/// 座標が変化したらHandlerを呼び出し.
		/// </summary>
		private void CallHandler()
		{
			string handler = objectName + ".SCRL_P";
			if (handler != null)
			{
				objectManager.scriptPlayer.CallHandler(handler, this, objectDim, null);
			}
		}

		/// <summary>
		/// スクロールバーの長さを割り出す.
		/// </summary>
		private void CalcMaxBarLength()
		{
			float length, underSize;
			// Cap sizes come from ids 1 and 2, the Normal-state caps. A 200 pixel track with 10
			// pixel caps gives barLengthMax 200, underLength 20 and a moveArea 180 long.
			Vector2 top = scriptPlayer.GetImageSize(File, (int)BarImageIndex.Top);
			Vector2 bottom = scriptPlayer.GetImageSize(File, (int)BarImageIndex.Bottom);
			Rect area = new Rect(this.Status.Position, movementRange);
			switch (direction)
			{
				case Direction.Horizontal:
					length = Math.Abs(area.xMax - area.xMin);
					barLengthMax = length;
					underSize = top.x + bottom.x;
					length -= underSize;
					underLength = underSize;
					// movementRange shrinks in place here, so a second call would subtract the
					// caps again; in this class only Initialize calls it.
					movementRange.x = length;
					break;
				case Direction.Virtical:
					length = Math.Abs(area.yMax - area.yMin);
					barLengthMax = length;
					underSize = top.y + bottom.y;
					length -= underSize;
					underLength = underSize;
					movementRange.y = length;
					break;
			}

			//スクロールバーの移動エリアを更新
			moveArea = new Rect(this.Status.Position, movementRange);
		}

		/// <summary>
		/// 画像ファイルの描画サイズを取る.
		/// </summary>
		private void GetOriginalPatternSize()
		{
			int i;
			for (i = 0; i < 4; i++)
			{
				// Sizes are read from the Normal-state ids 0 to 3 and reused for every state.
				// barLengthOriginal is the unscaled middle length that AdjustCenterBarScale
				// divides by.
				sizePattern[i] = scriptPlayer.GetImageSize(File, i);
			}

			switch (direction)
			{
				case Direction.Horizontal:
					barLengthOriginal = sizePattern[0].x;
					break;
				case Direction.Virtical:
					barLengthOriginal = sizePattern[0].y;
					break;
			}
		}

		/// <summary>
		/// スクロールバーの中央部の長さを計算.
		/// </summary>
		private void CalcBarLength()
		{
			// The middle is sized to the visible share of the track: barLengthMax 200, a page of
			// 10 and 40 lines give 200 * 10 / 40 = 50, leaving 200 - 50 - 20 = 130 of travel. When
			// all lines fit on one page, the middle fills the track and cannot move.
			int length = Math.Abs(rangeMax - rangeMin);
			enableMoveAreaMin = 0;
			//rangeの範囲と表示可能な数が同じだったら
			if (length <= countPerPage)
			{
				enableMoveAreaMax = enableMoveAreaMin;
				barLength = barLengthMax - underLength;
				return;
			}

			//0除算を防ぐ
			if (length > 0)
			{
				//スクロールバーの長さは、表示幅÷全体幅 をして求める
				barLength = barLengthMax * countPerPage / length;

				//スクロールバーが一応限界値を超えないように。。
				if (barLength < underLength)
				{
					barLength = underLength;
				}
				enableMoveAreaMax = barLengthMax - barLength - underLength;
			}
		}

		/// <summary>
		/// どの座標をクリックしたか.
		/// </summary>
		/// <param name="pos"></param>
		/// <returns></returns>
		private ClickPos CheckClickPlace(Vector2 pos)
		{
			//範囲内クリック
			if (barArea.Contains(pos))
			{
				// Anything outside the slider that is not before it along the axis counts as
				// BarBottom, including points beside it on the other axis.
				return ClickPos.Bar;
			}

			switch (direction)
			{
				case Direction.Horizontal:
					if (pos.x < barArea.xMin)
					{
						return ClickPos.BarUp;
					}
					break;
				case Direction.Virtical:
					if (pos.y < barArea.yMin)
					{
						return ClickPos.BarUp;
					}
					break;
			}

			return ClickPos.BarBottom;
		}

		/// <summary>
		/// スライダーの位置から指定座標を求める.
		/// </summary>
		/// <returns></returns>
		private int GetLineFromBar()
		{
			float area = (barLengthMax - barLength - underLength) * 100f;
			float thresholdValue;
			int count = Math.Abs(rangeMax - rangeMin);

			count -= countPerPage;
			if (count == 0)
			{
				return 0;
			}
			area /= count;

			thresholdValue = area / 2f;

			int order;
			float position = currentImagePosition * 100;
			for (order = 0; order < count; order++)
			{
				if (position < thresholdValue)
				{
					break;
				}
				thresholdValue += area;
			}
			return order;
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

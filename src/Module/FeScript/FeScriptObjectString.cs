/*
 * Single-line text shown through a NovelLayer. SetInitializeParam reads script parameters into
 * Position, Size, Status and Priority, and Initialize then creates the layer under the script
 * player's root layer and applies margins, priority and status. Text pieces are queued with
 * SetText and sent to the layer by Draw, starting from nextDrawIndex, while Update advances the
 * layer's animation each frame. Reset rewinds the index so the next Draw clears the layer and
 * replays the queue. Scroll speed comes from the config value scaled by the current font size.
 */
using DalraDor;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DalraDor.Text;
using DalraDor.Status;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// １行文字列
	/// </summary>
	class FeScriptObjectString : FeScriptObject
	{
		/// <summary>
		/// Set from PRI and turned into the anchor z by SetPriority() during Initialize.
		/// </summary>
		public float Priority;

		//--- Layer
		NovelLayer novelLayer;

		//--- 描画単位
		List<string> Text = new List<string>();

		//--- 次に描画すべきインデックス
		int nextDrawIndex;

		/// <summary>
		/// Raw speed value; the setter converts it with CalcScrollSpeed and passes it to the layer
		/// at once whenever the layer exists.
		/// </summary>
		public int _scrollSpeed;
		public int scrollSpeed
		{
			get{ return _scrollSpeed; }
			set {
				_scrollSpeed = value;
				if(novelLayer != null){
					//--- Esc+O等で直後にエフェクトスキップする場合があるので、即反映させる
					float tmp = CalcScrollSpeed( _scrollSpeed );
					this.novelLayer.SetTextSpeed( tmp );
				}
			}
		}
		/// <summary>
		/// 表示座標位置
		/// </summary>
		public Vector2 Position { get; protected set; } = Vector2.zero;

		/// <summary>
		/// 大きさ
		/// </summary>
		public Vector2 Size { get; protected set; } = Vector2.zero;

		/// <summary>
		/// フォントサイズ
		/// </summary>
		LayoutFontSize fontSize = new LayoutFontSize();

		//--- マージン指定
		int marginX1;
		int marginY1;
		int marginX2;
		/// <summary>
		/// The left and top margins shift the text area and the bottom margin shortens it; the
		/// right margin only goes to SetKinsokuMargin and does not change the width.
		/// </summary>
		int marginY2;

		//--- フォントサイズ
		int standardSize = 10;

		//--- Reset
		bool needReset;

		//--- 一時的なDisplayコントロール用
		bool tmpDislpay;
		
		public FeScriptObjectString( FeScriptObjectManager manager, int id ) : base( manager, id ){
			this.objectType = ObjectType.STRING;
		}

		public override void Dispose()
		{
			// The layer is disposed and released before the base class is disposed.
			if(this.novelLayer != null){
				this.novelLayer.Dispose();
				this.novelLayer = null;
			}
			base.Dispose();
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
			// Heads and params pair by index, and the loop stops at the shorter list.
			for(var i=0; (i<head.Count && i<param.Count); i++){
				var itr = head[i];
				switch(itr){
					case InitializeHead.POSISION:
						this.Position = param[i].paramVector2;
						break;
					case InitializeHead.BASE:
						this.Status.Anchor = param[i].paramVector2;
						break;
					// POS2 sets Status.Position, not Position, from a named image's position; if
					// the name lookup fails, nothing changes.
					case InitializeHead.POS2:
					{
						string objName;
						int objID;
						if(objectManager.GetFilenameAndID( param[i].paramString, out objName, out objID )){
							this.Status.Position = this.scriptPlayer.GetImagePos( objName, objID );
						}
						break;
					}
					case InitializeHead.SIZE:
						this.Size = param[i].paramVector2;
						break;
					case InitializeHead.SIZE2:
					{
						string objName;
						int objID;
						if(objectManager.GetFilenameAndID( param[i].paramString, out objName, out objID )){
							this.Size = this.scriptPlayer.GetImageSize( objName, objID );
						}
						break;
					}
					case InitializeHead.COLOR:
						this.Status.Color = param[i].paramColor;
						break;
					case InitializeHead.BLEND:
						// BLEND keeps the current rgb and replaces only alpha, so a COLOR that
						// comes later in the list overwrites it.
						this.Status.Color = new Color32( Status.Color.r, Status.Color.g, Status.Color.b, (byte)param[i].paramInt );
						break;
					case InitializeHead.PRI:
						this.Priority = param[i].paramInt;
						break;
					case InitializeHead.DISP:
						this.Status.IsDisplay = param[i].paramBool;
						break;
					// These heads are accepted and ignored.
					case InitializeHead.PLANE:
						break;
					case InitializeHead.PARENT:
						break;
					case InitializeHead.VRAM:
						break;
					case InitializeHead.IDN:
						break;
					case InitializeHead.ENABLE:
						break;
					case InitializeHead.DEF:
						break;
				}
			}
		}
		public override void Initialize()
		{
			novelLayer = new NovelLayer();
			// csObject shares the same layer, so base class operations act on it.
			csObject = novelLayer;
			//--- 親はScriptPlayerのRoot0プレーンにする
			this.csObject.SetParentLayer( scriptPlayer.fesLayerSet.RootLayer );

			//--- Sizeが未指定の場合は解像度を入れておく
			if(this.Size.x == 0 || this.Size.y == 0){
				// A zero width or height falls back to the screen resolution before the margins
				// use Size.
				this.Size = SingletonClass<SystemData>.Instance.ScreenResolution;
			}

			//--- マージン指定
			SetMargin(0, 0, 0, 0);

			//--- テキストをクリアしておく
			novelLayer.ClearText();

			//--- 親があれば、自分で位置補正しない
			if(this.isAttachParent){
				// With an attached parent, the layer does not correct its own position.
				novelLayer.enableCorrectPosition = false;
			}

			//--- Priorityをセットして
			SetPriority();

			//--- ステータスを適用
			ApplyStatus();

			if(novelLayer.BaseGameObject != null){
				novelLayer.BaseGameObject.name = this.finalObjectName;
			}
		}

		/// <summary>
		/// Priorityをセット
		/// </summary>
		protected void SetPriority()
		{
			// The z from PlanePriorityToZ goes into the anchor, and ApplyStatus in Initialize then
			// applies it.
			float pri = PlanePriorityToZ( Priority );
			Vector3 anc = Status.Anchor;
			anc.z = pri;
			Status.Anchor = anc;
		}

		/// <summary>
		/// Priorityを後から変更したい検じの
		/// </summary>
		/// <param name="priority">Priority.</param>
		public void SetPriority( float priority )
		{
			Vector3 anc = Status.Anchor;
			// Here the priority is negated directly rather than passed through PlanePriorityToZ,
			// and the status is applied at once, e.g. 5 gives z -5.
			anc.z = -priority;
			Status.Anchor = anc;
			ApplyStatus();

		}

		/// <summary>
		/// テキストを追加する
		/// </summary>
		/// <param name="text">Text.</param>
		public void SetText( string text )
		{
			// Only appends to the queue; nothing is shown until Draw.
			this.Text.Add( text );
		}

		/// <summary>
		/// 全テキストをクリアする
		/// </summary>
		public void Clear()
		{
			// Empties the queue, rewinds the index and clears the layer; needReset is left as it
			// is.
			this.Text.Clear();
			nextDrawIndex = 0;
			if(this.novelLayer != null){
				this.novelLayer.ClearText();
			}
		}

		/// <summary>
		/// 描画先に出力する
		/// </summary>
		public void Draw()
		{
			if(this.novelLayer != null){
				// Each call sends every pending piece in one pass.
				while( this.nextDrawIndex < this.Text.Count() ){
					//--- 一回ClearTextする
					if( needReset ){
						// The first piece after Reset clears the layer and updates it once before
						// new text is set.
						novelLayer.ClearText();
						this.novelLayer.Update();
					}
					this.novelLayer.SetText( this.Text[ this.nextDrawIndex ] );

					bool isNewLine = false;
					// An empty piece or a literal backslash-n is treated as a line break.
					if( this.Text[nextDrawIndex] == "" || this.Text[nextDrawIndex] == "\\n" ){
						isNewLine = true;
					}
					// The piece is shown at once when speed is 0, at a line break, or for the
					// first piece after a reset; otherwise the layer animates it.
					if( (this._scrollSpeed == 0) || isNewLine || needReset ){
						this.novelLayer.FlushText();
					}
					this.nextDrawIndex++;
					needReset = false;
				}
			}
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		/// <param name="deltaTime">Delta time.</param>
		public override void Update(float deltaTime)
		{
			base.Update( deltaTime );
			if(this.novelLayer != null){
				// Drives the layer animation that IsDraw reports.
				this.novelLayer.Update();
			}
		}

		/// <summary>
		/// マージンをセットする
		/// </summary>
		/// <param name="x1">左のマージン</param>
		/// <param name="y1">上のマージン</param>
		/// <param name="x2">右のマージン</param>
		/// <param name="y2">下のマージン</param>
		public void SetMargin( int x1, int y1, int x2, int y2 )
		{
			marginX1 = x1;
			marginY1 = y1;
			marginX2 = x2;
			marginY2 = y2;
			if(this.novelLayer != null){
				//--- Positionは左上座標に補正
				Vector2 pos = Position;
				Vector2 size = Size;
				// y is flipped, then the left and top margins are added and the bottom margin is
				// taken from the height, e.g. Position (10,20), margins (5,8,0,4), Size (640,480)
				// give pos (15,-12) and size (640,476).
				pos.y = -pos.y;
				pos.x += marginX1;
				pos.y += marginY1;
				size.y -= marginY2;
				this.novelLayer.SetTextArea( pos, size );
				this.novelLayer.SetKinsokuMargin( marginX2 );
			}
		}

		/// <summary>
		/// 表示位置とサイズを再指定する
		/// </summary>
		/// <param name="area">Area.</param>
		public void SetTextArea( Rect area )
		{
			// Same area computation as SetMargin, using the margins already stored.
			this.Position = area.position;
			this.Size = area.size;
			if( Size.x == 0 || Size.y == 0 ){
				Size = SingletonClass<SystemData>.Instance.ScreenResolution;
			}
			if(this.novelLayer != null){
				//--- Positionは左上座標に補正
				Vector2 pos = Position;
				Vector2 size = Size;
				pos.y = -pos.y;
				pos.x += marginX1;
				pos.y += marginY1;
				size.y -= marginY2;
				this.novelLayer.SetTextArea( pos, size );
				this.novelLayer.SetKinsokuMargin( marginX2 );
			}
		}

		/// <summary>
		/// フォントサイズ指定
		/// </summary>
		/// <param name="size"></param>
		public void SetFontSize( int size )
		{
			novelLayer.SetFontSize( size );

			// standardSize divides the speed in CalcScrollSpeed, so the speed is recomputed right
			// after it changes.
			standardSize = size;
			ResetTextScrollSpeed();
		}
		/// <summary>
		/// フォントサイズ指定
		/// </summary>
		/// <param name="ss"></param>
		/// <param name="s"></param>
		/// <param name="m"></param>
		/// <param name="l"></param>
		/// <param name="ll"></param>
		public void SetFontSize( int ss, int s, int m, int l, int ll )
		{
			// Builds the size table from the middle size and maps each tag to its size; the layer
			// receives both the base size and the table.
			this.fontSize = new LayoutFontSize( m );
			this.fontSize.SetFontSize( "fss", ss );
			this.fontSize.SetFontSize( "fs", s );
			this.fontSize.SetFontSize( "fn", m );
			this.fontSize.SetFontSize( "fl", l );
			this.fontSize.SetFontSize( "fll", ll );
			if(this.novelLayer != null){
				this.novelLayer.SetFontSize( m );
				this.novelLayer.SetFontSize( this.fontSize );
			}
			standardSize = m;
			ResetTextScrollSpeed();
		}

		/// <summary>
		/// ルビのサイズを指定する
		/// </summary>
		/// <param name="size"></param>
		public void SetRubySize( int size )
		{
			//--- 現状はサイズ変更に非対応。
		}

		/// <summary>
		/// Layerが動作しているかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsDraw()
		{
			if( this.novelLayer == null ){
                return false;
            }
            // True while the layer is still animating text; false before Initialize.
            return this.novelLayer.IsAnimate;
		}

		/// <summary>
		/// スキップスクロール
		/// </summary>
		public void SkipScroll()
		{
			if(this.novelLayer != null){
				// Shows all remaining animated text at once.
				this.novelLayer.FlushText();
			}
		}

		/// <summary>
		/// 文字列の表示
		/// </summary>
		/// <param name="pos"></param>
		public void SetPosition( Vector2 pos )
		{
			if(this.novelLayer != null){
				Vector3 p = pos;
				// z is forced to 0 whatever the layer's priority.
				p.z = 0;
				this.novelLayer.SetStatusPosition( p );
			}
		}

		/// <summary>
		/// オブジェクトをリセットして最初から再生できるようにする
		/// </summary>
		public void Reset()
		{
			// The queue is kept; only the index is rewound, and needReset makes the next Draw
			// start from an empty layer.
			nextDrawIndex = 0;
			if(this.novelLayer != null){
				ResetTextScrollSpeed();
			}

			needReset = true;
		}

		/// <summary>
		/// スクロールスピード計算
		/// </summary>
		/// <param name="speed"></param>
		/// <returns></returns>
        float CalcScrollSpeed(int speed)
        {
            //--- xベタ打ち
            if (speed == 0){
                // Speed 0 means text is shown at once.
                return 0;
            }
            // e.g. speed 10 with standardSize 20 gives (1/60)/20*10*0.5 ≈ 0.00417; a larger font
            // gives a smaller value.
            return ((1.0f / 60.0f) / standardSize * speed * 0.5f);
        }

		/// <summary>
		/// システムの速度設定でテキスト描画速度をセットする
		/// </summary>
		void ResetTextScrollSpeed()
		{
			//--- 初回のテキストスクロール速度はこうでセットする
			this.scrollSpeed = SingletonClass<global::DalraDor.Config.ConfigData>.Instance.Text.MessageScrollSpeed;
		}

		/// <summary>
		/// 行間の設定
		/// </summary>
		public void SetFeed( int x, int y )
		{
			if(this.novelLayer != null){
				// Only y is passed to the layer, as the line feed size.
				novelLayer.SetLineFeedSize( y );
			}
		}

		/// <summary>
		/// ルビエフェクトのON/OFF
		/// </summary>
		/// <param name="enable"></param>
		public void EnableRubi( bool enable )
		{
			if(this.novelLayer != null){
				this.novelLayer.SetEnableRubi( enable );
			}
		}

		public override void Sleep()
		{
			base.Sleep();
			if(this.novelLayer != null){
				// Sleep saves the display flag and hides the layer; Resume restores the saved
				// flag, which is false if Sleep never ran.
				this.tmpDislpay = this.novelLayer.Status.IsDisplay;
				this.novelLayer.Status.IsDisplay = false;
				this.novelLayer.UpdateStatus();
			}
		}

		public override void Resume()
		{
			base.Resume();
			if (this.novelLayer != null){
				this.novelLayer.Status.IsDisplay = this.tmpDislpay;
				this.novelLayer.UpdateStatus();
			}
		}
	}
}

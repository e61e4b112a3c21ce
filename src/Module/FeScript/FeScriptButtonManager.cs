/*
 * Keeps the script's buttons as pooled CsButtonPlane objects with box colliders, indexed both by
 * script id and by collider GameObject so a raycast hit can be mapped back to its FeScriptObject.
 * Update runs once per frame. When the cursor has moved and IsLockActive is off, it raycasts from
 * the main camera through the cursor's window position and moves the Active state from one object
 * to another. If the layer input is not yet consumed, it then tracks the decide press and release
 * (PrePush, then Push and Release) and the cancel press and release, marking input consumed with
 * SetDone. Each button's z position encodes its priority through CalcPriority, and Reset clears
 * all hover and press state.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Text;
using static DalraDor.Module.ModuleFeScript;
using DalraDor.Utility;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// fesのボタン管理クラス
	/// </summary>
	public class FeScriptButtonManager
	{
		/// <summary>
		/// One record per registered button; the same instance is stored in both dictionaries, so a
		/// change made through either lookup is seen by the other.
		/// </summary>
		private class ButtonInfo
		{
			public int ID;
			public string objName;
			public float Priority;
			public FeScriptObject fesObject;
			public CsButtonPlane buttonPlane;
			public FeScriptObjectPlane attachPlane;
		}

		/// <summary>
		/// Keyed by script object id; AddButton and EraseButton add and remove entries here and in
		/// listGameObject together.
		/// </summary>
		Dictionary<int, ButtonInfo> listButton = new Dictionary<int, ButtonInfo>();
		/// <summary>
		/// Keyed by the button collider's GameObject, so GetOnCursorObject can turn a raycast hit
		/// back into its script object.
		/// </summary>
		Dictionary<GameObject, ButtonInfo> listGameObject = new Dictionary<GameObject, ButtonInfo>();

		FesLayerSet parentObject;
		/// <summary>
		/// Set to (-10000,-10000) by Reset, which differs from emptyMousePosition (-1,-1), so the
		/// first Update after Reset treats even a missing cursor as having moved.
		/// </summary>
		Vector2 beforeCursorPos;


		/// <summary>
		/// 現在のアクティブオブジェクト（取得用）
		/// </summary>
		/// <value>The current active object.</value>
		public FeScriptObject currentActiveObject { get; private set; }

		//--- Push状態のオブジェクトを保持
		public FeScriptObject currentPushLObject { get; private set; }
		public FeScriptObject currentPushRObject { get; private set; }
		
		//--- カーソル位置がない場合はありえない座標で返す
		/// <summary>
		/// マウスにカーソル位置がない場合のありえない座標
		/// </summary>
		/// <value>The empty mouse position.</value>
		public Vector2 emptyMousePosition { get; private set; } = new Vector2(-1,-1);

		/// <summary>
		/// Fetched lazily by Update; while it is null, GetMousePos returns emptyMousePosition and
		/// the move and scroll queries return false.
		/// </summary>
		global::DalraDor.LayerInputWrapper layerInput;

		/// <summary>
		/// The parent's RootLayer is where new and erased button planes are parented.
		/// </summary>
		public FeScriptButtonManager( FesLayerSet parent )
		{
			this.parentObject = parent;
			this.Reset();
		}

		public void Reset()
		{
			this.currentActiveObject	= null;
			this.currentPushLObject		= null;
			this.currentPushRObject		= null;
			this.beforeCursorPos		= new Vector2(-10000,-10000);
		}

		/// <summary>
		/// ボタンを追加する
		/// </summary>
		public void AddButton( int id, string name, float priority, FeScriptObject obj )
		{
			// A repeated id is ignored: the first registration stays and no second plane is
			// borrowed.
			if(listButton.ContainsKey( id ) == false){
				var info = new ButtonInfo();
				info.ID					= id;
				info.objName			= name;
				info.Priority			= priority;
				info.fesObject			= obj;
				// The plane comes from FeScript's reserve pool; EraseButton hands it back with
				// ReturnReserveButton.
				info.buttonPlane		= this.CreateGameObject( name, priority, obj );
				info.attachPlane		= null;
				listButton.Add( id, info );
				listGameObject.Add( info.buttonPlane.GetCollider().gameObject, info );
			}
		}

		public void EraseButton( int id )
		{
			if( listButton.ContainsKey( id ) ){
				var info = listButton[ id ];
				// Taken off the plane it was attached to first: a plane is destroyed with its children.
				info.buttonPlane.SetParentLayer( parentObject.RootLayer );
				listGameObject.Remove( info.buttonPlane.GetCollider().gameObject );
				ModuleFeScript.FeScript.ReturnReserveButton( info.buttonPlane );
				// The collider entry is removed from listGameObject as well.
				listButton.Remove( id );
			}
		}

		CsButtonPlane CreateGameObject( string name, float priority, FeScriptObject obj )
		{
			var plane = ModuleFeScript.FeScript.BorrowReserveButton();
			// z comes from CalcPriority, so a higher priority gives a smaller z, e.g. priority 100
			// gives z 9900.
			var pos = new Vector3(0, 0, CalcPriority( priority ) );
			//--- 親がテキストボタンの場合はOverwritePositionにしておく
			var checkImage = obj as FeScriptObjectCImage;
			// Only a CImage attached to a plane is offset: x takes the negated parent anchor x and
			// y takes the parent anchor y unchanged.
			if(checkImage != null){
				var parent = checkImage.GetAttachPlane();
				if(parent != null){
					//--- テキストプレーンのBaseを参照
					var parentAnchor = parent.Status.Anchor;
					pos.x = -1 * parentAnchor.x;
					pos.y = (1 * parentAnchor.y);
				}
			}
			plane.SetStatusPosition( pos );
			plane.SetParentLayer( parentObject.RootLayer );
			plane.SetName( name );
			return plane;
		}

		/// <summary>
		/// 前後関係の逆転
		/// </summary>
		/// <param name="pri"></param>
		/// <returns></returns>
		float CalcPriority( float pri )
		{
			//--- Priority10000以上は特殊処理
			if(pri >= 10000){
				// Every priority of 10000 or more maps to the same z of 0.
				return 0;
			}
			// Below 10000 the order is reversed, e.g. priority 2500 gives z 7500; a negative
			// priority gives a z above 10000.
			return 10000 - pri;
		}

		/// <summary>
		/// Returns null for an unknown id, which Enable and Disable treat as a no-op and IsEnable
		/// treats as false.
		/// </summary>
		BoxCollider FindCollider( int id ) 
		{
			ButtonInfo info;
			if(listButton.TryGetValue( id, out info ) == false){
				return null;
			}
			return info.buttonPlane.GetCollider();
		}

		/// <summary>
		/// 初期位置のセット
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="pos">Position.</param>
		public void SetPosition( int id, Vector3 pos )
		{
			ButtonInfo info;
			if(listButton.TryGetValue( id, out info ) == false){
				return;
			}
			// y is negated and the caller's z is replaced by the stored priority, e.g. (100,50,7)
			// with priority 100 becomes (100,-50,9900).
			pos.y = -pos.y;
			pos.z = CalcPriority( info.Priority );
			info.buttonPlane.SetStatusPosition( pos );
		}

		/// <summary>
		/// 当たり判定を入れるコライダーのサイズを決める
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="size">Size.</param>
		public void SetSize( int id, Vector2 size )
		{
			//--- 画像表示ボタンで使用
			var boxCol = FindCollider( id );
			if(boxCol != null){
				boxCol.size = size;
				// The box extends right and down from the plane origin: size (200,40) gives center
				// (100,-20).
				boxCol.center = new Vector2(size.x * 0.5f, -(size.y * 0.5f));
			}
		}

        /// <summary>
        /// このキャラクターの内部に居る時のみ、タッチを受け付ける
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="obj">Attach object.</param>
        public void SetAttachPlane(int id, FeScriptObject obj)
		{
			ButtonInfo info;
			if(listButton.TryGetValue( id, out info ) == false){
				return;
			}

			// A null or non-plane obj clears attachPlane but leaves the current parent in place; a
			// plane backed by a CsPlane reparents the button so it moves with that plane.
			var attach = obj as FeScriptObjectPlane;
			info.attachPlane = attach;
			if(attach != null){
				var attachPlane = attach.GetPlane() as CsPlane;
				if(attachPlane != null){
					//--- レイヤーをプレーンの指定位置にアタッチさせる
					//--- 継承関係のチェックは今はしない
					info.buttonPlane.SetParentLayer(attachPlane);
				}
			}
		}

		public void Enable( int id )
		{
			var col = FindCollider( id );
			if(col != null){
				// Enabled state lives only on the collider; a disabled collider is skipped by the
				// raycast, so the button can no longer become Active or be pressed.
				col.enabled = true;
			}
		}
		public void Disable( int id )
		{
			var col = FindCollider( id );
			if(col != null){
				col.enabled = false;
			}
		}

		public bool IsEnable( int id )
		{
			var col = FindCollider( id );
			if(col != null){
				return col.enabled;
			}
			return false;
		}
		/// <summary>
		/// Looks the object up by its objectID, so it reports false unless the object was
		/// registered under that id.
		/// </summary>
		public bool IsEnable( FeScriptObject obj )
		{
			int id = obj.objectID;
			return this.IsEnable( id );
		}

		public void ChangePriority( int id, float priority )
		{
			ButtonInfo info;
			if(listButton.TryGetValue( id, out info ) == false){
				return;
			}
			Vector3 pos;
			// Keeps the current x and y and replaces only z, then stores the new priority so a
			// later SetPosition uses it.
			info.buttonPlane.GetUpdatePosition( out pos );
			pos.z = CalcPriority( priority );
			info.buttonPlane.SetStatusPosition( pos );
			listButton[id].Priority = priority;
		}

		public void Update()
		{
            // Until the input manager provides a layerInput, Update does nothing at all.
            if(layerInput == null){
                layerInput = SingletonMonoBehaviour<Cs2InputManager>.Instance.layerInput;
                if(layerInput == null)
                    return;
            }
            var input = SingletonMonoBehaviour<Cs2InputManager>.Instance;

            Vector2 nowPos = this.GetMousePos();

			//--- カーソルの移動が発生したか
			if(this.IsLockActive == false && (nowPos != beforeCursorPos)){
				//--- 停止オブジェクトを探す
				var findObject = GetOnCursorObject();
				// Hover changes only when a different object is under the cursor. While decide is
				// held, the new target is dropped, so nothing becomes Active during a press, but
				// the old one still returns to Normal.
				if(findObject != currentActiveObject){
					if( this.IsPushDecide() ){
						findObject = null;
					}

					//--- 非アクティブを叩いて
					if(this.currentActiveObject != null && this.IsEnable( this.currentActiveObject )){
						// Only an enabled object is returned to Normal.
						currentActiveObject.ChangeButtonStatus( FeScriptObject.ButtonStatus.Normal );
					}

					//--- アクティブを有効に
					if(findObject != null){
						findObject.ChangeButtonStatus( FeScriptObject.ButtonStatus.Active );
					}
					currentActiveObject = findObject;

					//--- カーソルがアクティブに入ったときにPushオブジェクトを解除しておく
					this.currentPushLObject = null;
				}
				// Updated only while the lock is off, so moving the cursor while locked is still
				// seen as movement after unlocking.
				beforeCursorPos = nowPos;
			}

			// isDone means this frame's input has already been consumed; SetDone claims it so
			// later handlers skip it.
			if( this.layerInput.isDone == false ){
				if( this.IsPushDecide() ){
					var findObject = GetOnCursorObject();
					// PrePush is given only when nothing is already held; the pressed object is
					// remembered until release.
					if(findObject != null && currentPushLObject == null){
						findObject.ChangeButtonStatus( FeScriptObject.ButtonStatus.PrePush );
		 				currentPushLObject = findObject;
						layerInput.SetDone();
					}
				}else{
					// On release, the held object gets Push and then Release in the same frame. If
					// it was disabled meanwhile, the press is dropped without consuming input.
					if(currentPushLObject != null && this.IsEnable( this.currentPushLObject ) ){
						currentPushLObject.ChangeButtonStatus( FeScriptObject.ButtonStatus.Push );
						currentPushLObject.ChangeButtonStatus( FeScriptObject.ButtonStatus.Release );
						layerInput.SetDone();
						currentPushLObject = null;
					}else{
						currentPushLObject = null;
					}
				}

				// A cancel press over a button records it and ends Update early; the matching
				// release clears it and consumes the input.
				if( IsPushCancel() ){
					var foundObject = GetOnCursorObject();
					if(foundObject != null){
						currentPushRObject = foundObject;
						layerInput.SetDone();
						return;
					}
				}
				else if( IsUpCancel() ){
					if(currentPushRObject != null){
						currentPushRObject = null;
						layerInput.SetDone();
					}
				}
			}
		}


		/// <summary>
		/// Decide counts as pressed on a touch or mouse down from the layer input, or on the DECIDE
		/// key.
		/// </summary>
		private bool IsPushDecide()
		{
		    if( layerInput.IsTouchDown() )
		        return true;

		    if( Cs2InputManager.Instance.IsPush(Cs2InputManager.KEY.DECIDE) )
		        return true;

		    return false;
        }

        private bool IsPushCancel()
        {
            if (layerInput.MouseRight.Down() )
                return true;

            if ( Cs2InputManager.Instance.IsPush(Cs2InputManager.KEY.CANCEL) )
                return true;

            return false;
        }
        private bool IsUpCancel()
        {
            if (layerInput.MouseRight.Up() )
                return true;

            if ( Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.CANCEL) )
                return true;

            return false;
        }
        /// <summary>
        /// Returns emptyMousePosition when there is no layer input or no MouseMove data.
        /// </summary>
        public Vector2 GetMousePos()
        {
			if(layerInput == null){
				return this.emptyMousePosition;
			}

			if (layerInput.MouseMove == null)
			{
				return this.emptyMousePosition;
			}
			return layerInput.MouseMove.NowPosition;
		}
		/// <summary>
		/// Reports only that MouseMove data exists, not that its position changed.
		/// </summary>
		public bool IsMouseMove()
		{
			if (layerInput != null)
			{
				if (layerInput.MouseMove != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True for a positive wheel delta or the SCROLLUP key; false whenever there is no layer
		/// input.
		/// </summary>
		public bool IsScrollUp()
		{
			if (layerInput != null)
			{
				//--- PCの場合のスクロール処理は遅い
				if (layerInput.MouseScrollDelta.y > 0)
				{
					return true;
				}
				else if (Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.SCROLLUP))
				{
					return true;
				}
			}
			return false;
		}
		  
		public bool IsScrollDown()
		{
			if (layerInput != null)
			{
				//--- PCの場合のスクロール処理は遅い
				if (layerInput.MouseScrollDelta.y < 0)
				{
					return true;
				}
				else if (Cs2InputManager.Instance.IsAction(Cs2InputManager.KEY.SCROLLDOWN))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The raycast needs window coordinates, so the game-space cursor position is converted
		/// here.
		/// </summary>
		public Vector2 GetMouseScreenPos()
		{
			return SystemData.GetPositionWindowFromGame(this.GetMousePos());
		}

		/// <summary>
		/// 現在カーソルが指しているオブジェクトを探す
		/// </summary>
		/// <returns></returns>
		FeScriptObject GetOnCursorObject()
		{
			FeScriptObject foundObject = null;
			RaycastHit hit;
			var pos = GetMouseScreenPos();
			// Only the nearest hit is checked, so any other collider in front of a button hides
			// it.
			if( Physics.Raycast( Camera.main.ScreenPointToRay( pos ), out hit ) ){
				if(listGameObject.ContainsKey( hit.collider.gameObject )){
					foundObject = listGameObject[ hit.collider.gameObject ].fesObject;
				}
			}

			return foundObject;
		}

		/// <summary>
		/// While true, Update leaves hover tracking frozen; press handling still runs.
		/// </summary>
		public bool IsLockActive { get; set; }
		/// <summary>
		/// Reapplies Active to the hovered object, for use after its status was changed elsewhere.
		/// </summary>
		public void ReActivate()
		{
			if(this.currentActiveObject != null){
                this.currentActiveObject.ChangeButtonStatus( FeScriptObject.ButtonStatus.Active );
            }
        }
    }
}

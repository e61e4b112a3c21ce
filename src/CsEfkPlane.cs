/*
 * Plays a particle effect off screen and shows it as a textured plane. An effect object on a
 * dedicated render layer is drawn by a private, inactive camera into a render texture, and a
 * capture plane inside the default 2D layer set displays that texture. Status updates push
 * position, rotation, scale, color and capture priority to the effect object. The effect object's
 * LateUpdate triggers RenderToTexture, and its ClearEffect calls back into ClearTexture. Save data
 * keeps the effect name, scale and loop flag, and after loading only a looping effect is reloaded
 * and restarted.
 */
using System.Collections.Generic;
using System.Text;

using DalraDor.File;
using DalraDor.Status;
using DalraDor.Config;

using UnityEngine;

using FontAssets;

namespace DalraDor
{
	public class CsEfkPlane : CsEplPlane
	{
		public GameObject BaseGameObject { get; protected set; } = null;
		public PlaneEfkGameObject PlaneEfkGameObject { get; private set; } = null;

		protected string effectName = "";
		protected bool loopPlay = false;
		/// <summary>
		/// Effect scale that UpdateStatus derives from the main camera's orthographic size and
		/// hands to the effect object; it is saved and loaded with the plane.
		/// </summary>
		protected float effScale = 1.0f;

		protected Camera renderCamera = null;                   // 描画用カメラ
		protected CsGraphicRenderTexture renderTexture = null;  // 描画用テクスチャ
		protected CsCapturePlane capturePlane = null;

		//===============================================================
		// データセーブ＆ロード用キー文字列

		private const string strEffectName = "effectName";
		private const string strScale = "effectScale";
		private const string strLoop = "effectLoop";

		// コンストラクタ
		public CsEfkPlane()
			: base()
		{
			LayerType = LayerType.EfkPlane;
			// With no number given, the id registry picks the lowest number not yet used for
			// EfkPlane: the first plane gets 0, the next 1, and a freed number is reused.
			LayerId = new CsLayerId( this );
			Initialize();
		}
		public override void Dispose()
		{
			// ClearPlane runs first because clearing the effect also clears the render texture
			// through ClearTexture, which needs renderTexture to still exist.
			ClearPlane();

			if ( PlaneEfkGameObject != null )
			{
				PlaneEfkGameObject.Dispose();
				PlaneEfkGameObject = null;
			}

			if ( BaseGameObject != null )
			{
				GameObject.Destroy( BaseGameObject );
				BaseGameObject = null;
			}

			if ( renderTexture != null )
			{
				renderTexture.Dispose();
				renderTexture = null;
			}

			if ( capturePlane != null )
			{
				capturePlane.Dispose();
				capturePlane = null;
			}

			if ( renderCamera != null )
			{
				GameObject.Destroy( renderCamera.gameObject );
				renderCamera = null;
			}

			effectName = null;

			base.Dispose();
		}

		//------------------------------------------------------
		/// <summary> 初期化 </summary>
		private void Initialize()
		{
			BaseGameObject = new GameObject( "EfkPlane" );
			PlaneEfkGameObject = BaseGameObject.AddComponent<PlaneEfkGameObject>();
			PlaneEfkGameObject.Initialize( this );

			// Created before CreateCamera, which reads the texture's size for the orthographic
			// size and aspect.
			renderTexture = new CsGraphicRenderTexture();
			renderTexture.CreateRenderTexture( 0, 0 );

			// カメラを用意
			CreateCamera();

			renderCamera.targetTexture = renderTexture.renderTexture;
			// The effect object and the camera's culling mask both use EfkRender1, so the camera
			// draws only objects on that layer.
			PlaneEfkGameObject.gameObject.layer = (int)CullingMask.Layer.EfkRender1;

			// キャプチャープレーンを作成（プレーンにレンダリングしたテクスチャを表示）
			capturePlane = new CsCapturePlane();
			capturePlane.BaseGameObject.transform.SetParent( BaseGameObject.transform, false );
			capturePlane.SetTexture( CsCapturePlane.RenderMode.Normal, renderTexture, null );

			// The capture plane, not the effect object, is what appears on screen; it is attached
			// to the root layer of the default 2D layer set.
			capturePlane.SetParentLayer( global::DalraDor.KeyManager<global::DalraDor.LayerSetManager, global::DalraDor.CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer );

		}

		//------------------------------------------------------
		/// <summary> 描画用カメラを作成 </summary>
		protected virtual void CreateCamera()
		{
			GameObject cameraObj = new GameObject( "EfkCamera" );
			// Kept inactive so Unity does not render it on its own; frames are drawn when
			// RenderToTexture calls Render.
			cameraObj.SetActive( false );

			renderCamera = cameraObj.AddComponent<Camera>();
			renderCamera.orthographic = true;
			// Half the texture height makes one world unit map to one texture pixel vertically;
			// for example, a 1080-high texture gives an orthographic size of 540.
			renderCamera.orthographicSize = renderTexture.renderTexture.height / 2f;

			if ( renderTexture != null )
			{
				renderCamera.aspect = (float)renderTexture.renderTexture.width / renderTexture.renderTexture.height;
			}
			else
			{
				renderCamera.aspect = 1f;
			}

			renderCamera.clearFlags = CameraClearFlags.SolidColor;
			renderCamera.backgroundColor = new Color32( 0, 0, 0, 0 );
			renderCamera.nearClipPlane = 1;
			renderCamera.farClipPlane = 10000;
			renderCamera.cullingMask = CullingMask.GetMask( CullingMask.Layer.EfkRender1 );

			// Placed 5000 units back on local z; with near 1 and far 10000 it sees objects between
			// local z -4999 and 5000.
			cameraObj.transform.localPosition = new Vector3( 0f, 0f, -5000f );
		}

		protected override void UpdateObjectName( string name )
		{
			PlaneEfkGameObject?.SetName();
		}

		protected override void OnChangeParent( CsLayerBase parentLayer )
		{
			base.OnChangeParent( parentLayer );
			// UnityEngine ゲームオブジェクトの親も変更 必要な時
			BaseGameObject.transform.SetParent( parentLayer.BaseGameObject.transform, false );
			// The camera is reparented too, with its local values kept, so it stays 5000 units
			// behind the new parent's origin.
			renderCamera.transform.SetParent( parentLayer.BaseGameObject.transform, false );
		}

		//------------------------------------------------------
		public override void ClearPlane()
		{
			base.ClearPlane();

			PlaneEfkGameObject?.ClearEffect();

			effectName = "";
			effScale = 1.0f;
			loopPlay = false;
		}

		//------------------------------------------------------
		/// <summary> レンダリングした内容を書き込み </summary>
		public void RenderToTexture()
		{
			renderCamera?.Render();
		}

		/// <summary> テクスチャをクリア </summary>
		public void ClearTexture()
		{
			// Temporarily makes the render texture active so GL.Clear wipes its color and depth to
			// transparent black, then restores the previous target.
			RenderTexture cur = RenderTexture.active;
			RenderTexture.active = renderTexture.renderTexture;
			GL.Clear( true, true, Color.clear );
			RenderTexture.active = cur;
		}

		//------------------------------------------------------
		/// <summary> レイヤー変更 </summary>
		public void ChangeLayer( CullingMask.Layer layer )
		{
			// Moves the effect object and the camera mask together; for example, EfkRender2 (27)
			// sets the mask to 1 << 27, so the camera keeps seeing the effect.
			if ( PlaneEfkGameObject != null )
			{
				PlaneEfkGameObject.gameObject.layer = (int)layer;
			}

			if ( renderCamera != null )
			{
				renderCamera.cullingMask = CullingMask.GetMask( layer );
			}
		}

		/// <summary> エフェクト読み込み </summary>
		public bool Load( string effname )
		{
			// When the config skips screen effects, nothing is loaded and false is returned.
			// UpdateStatus runs before LoadEffect so the effect object already holds the current
			// scale, which LoadEffect copies into the new asset.
			if ( !SingletonClass<ConfigData>.Instance.Effect.SkipScreenEffect )
			{
				effectName = effname;
				UpdateStatus();
				return PlaneEfkGameObject.LoadEffect( effname );
			}

			return false;
		}

		/// <summary> エフェクト読み込み </summary>
		public bool Load()
		{
			if ( !SingletonClass<ConfigData>.Instance.Effect.SkipScreenEffect )
			{
				UpdateStatus();
				// Reloads the stored name, for example one restored by OnLoadData.
				return PlaneEfkGameObject.LoadEffect( effectName );
			}

			return false;
		}

		/// <summary> プレビュー（指定したエフェクトを読み込んで再生予約） </summary>
		public bool PreLoad( string effname , bool loop )
		{
			if ( !SingletonClass<ConfigData>.Instance.Effect.SkipScreenEffect )
			{
				effectName = effname;
				// The loop flag is only recorded on the plane here; the effect object's own loop
				// flag changes through Play(bool).
				loopPlay = loop;
				return PlaneEfkGameObject.LoadEffect( effname );
			}

			return false;
		}

		/// <summary> エフェクト再生 </summary>
		public void Play( bool loop )
		{
			loopPlay = loop;
			PlaneEfkGameObject.SetLoop( loop );
			PlaneEfkGameObject.Play();
		}

		/// <summary> エフェクト再生 </summary>
		public void Play()
		{
			// Keeps whatever loop flag the effect object already has.
			PlaneEfkGameObject.Play();
		}
		//------------------------------------------------------
		/// <summary> モーション再生 </summary>
		public override bool SetMotion( string[] param )
		{
			return MotionPlayer.SetPlaneMotion( VisualStatusSet, param );
		}

		/// <summary> ステータスを更新 </summary>
		public override void UpdateStatus()
		{
			PlaneVisualStatus st = Status as PlaneVisualStatus;

			Transform owntransform = PlaneEfkGameObject.transform;

			// シフト値取得
			Vector3 offset = SingletonClass<SystemData>.Instance.ResolutionOffset;

			Camera cm = Camera.main;

			// 座標
			Vector3 position = st.Position.FlipY() + st.Shift.FlipY();
			owntransform.localPosition = position;

			// 回転
			owntransform.rotation = st.Quaternion;

			// スケール処理
			effScale = cm.orthographicSize / 5;

			// スケール
			owntransform.localScale = st.Scale;

			// カラー
			VisualStatusSet.GetUpdateColor( out Color32 color );
			// Effect scale is a fifth of the main camera's orthographic size, so 540 gives 108.
			// Color and scale reach the effect object before its transform is synced.
			PlaneEfkGameObject?.SetColor( color );
			PlaneEfkGameObject?.SetScale( effScale );

			PlaneEfkGameObject?.UpdateTransform();

			// Capture plane priority is the negated anchor z, so an anchor z of 10 gives priority
			// -10.
			capturePlane.SetPriority( -st.Anchor.z );

			base.UpdateStatus();
		}

		/// <summary> エフェクト再生速度 </summary>
		public override void SetEffectSpeed( float speed )
		{
			base.SetEffectSpeed( speed );

			PlaneEfkGameObject?.SetSpeed( speed );
		}

		/// <summary> ブレンドモード </summary>
		public override void SetBlendMode( CsPlaneBase.BlendMode mode )
		{
			base.SetBlendMode( mode );

			capturePlane?.SetBlendMode( mode );
		}

		//------------------------------------------------------
		/// <summary> 一時的に非表示 </summary>
		public override void TemporaryHide( bool hide )
		{
			base.TemporaryHide( hide );

			var set = Status;

			if ( PlaneEfkGameObject != null )
			{
				if ( !hide )
				{
					// Showing again resumes the effect; hiding pauses it only while the base
					// object still exists.
					PlaneEfkGameObject.Pause( false );
				}
				else
				{
					if ( BaseGameObject != null )
					{
						PlaneEfkGameObject.Pause( true );
					}
				}
			}

			capturePlane?.TemporaryHide( hide );
		}

		//------------------------------------------------------
		// データのセーブ／ロード
		/// <summary>セーブ</summary>
		public override void OnSaveData( SaveBuffer saveBuffer )
		{
			base.OnSaveData( saveBuffer );

			// A finished or never-played effect is saved with an empty name and no loop, so
			// OnAfterLoad has nothing to restart.
			if ( !PlaneEfkGameObject.IsPlay() )
			{
				effectName = "";
				loopPlay = false;
			}

			saveBuffer.SetString( strEffectName, effectName );
			saveBuffer.SetFloat( strScale, effScale );
			saveBuffer.SetBool( strLoop, loopPlay );
		}

		/// <summary>ロード</summary>
		public override bool OnLoadData( SaveBuffer saveBuffer )
		{
			bool ret = base.OnLoadData( saveBuffer );

			// Only restores the fields; the effect itself is reloaded later in OnAfterLoad.
			effectName = saveBuffer.GetString( strEffectName );
			effScale = saveBuffer.GetFloat( strScale );
			loopPlay = saveBuffer.GetBool( strLoop );

			return ret;
		}

		/// <summary>デバッグ用</summary>
		public override void OnDebugData( SaveBuffer saveBuffer , SaveDebugText text )
		{
			base.OnDebugData( saveBuffer , text );

			PlaneVisualStatus st = newVisualStatus as PlaneVisualStatus;

			text.Add( "[EfkPlane]" );

			// Reads the saved values, not the live fields, and prints them only when a name was
			// saved.
			string efectname = saveBuffer.GetString( strEffectName );
			if ( !string.IsNullOrEmpty( efectname ) )
			{
				text.Add( $"effectName : {efectname}" );
				text.Add( $"effectScale : {saveBuffer.GetFloat( strScale )}" );
				text.Add( $"effectLoop : {saveBuffer.GetBool( strLoop )}" );
			}
		}

		public override System.Collections.Generic.List<string> GetSavePackKeys()
		{
			System.Collections.Generic.List<string> keys = base.GetSavePackKeys();
			keys.AddRange( new string[]
			{
				strEffectName	,	// エフェクト名
				strScale		,	// スケール
				strLoop			,	// ループするか

			} );

			return keys;
		}
		//------------------------------------------------------
		public override bool OnAfterLoad()
		{
			bool ret = base.OnAfterLoad();
			// ロード結果反映チェック
			if ( !string.IsNullOrEmpty( effectName ) )
			{
				// Only looping effects are restarted; a one-shot effect that was playing at save
				// time stays unloaded.
				if ( loopPlay )
				{
					// ループしていたらもう一度再生
					Load( effectName );
					Play( loopPlay );
				}
			}
			return ret;
		}
	}
}

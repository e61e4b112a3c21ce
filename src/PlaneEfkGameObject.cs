/*
 * Unity component that loads an Effekseer effect, together with its textures, sounds, models and
 * material paths, from the game's file manager. It plays the effect at the component's transform
 * and keeps the handle in step with it. Each frame, Update restarts a looping effect once its
 * handle ends or clears a one-shot one, and LateUpdate asks the owning plane to render while a
 * handle exists. Initialize must set the owner before any call that clears the effect, since
 * clearing also clears the owner's texture.
 */
using System.Collections.Generic;

using DalraDor.Config;
using DalraDor.File;
using DalraDor.Sound;

using UnityEngine;

using FontAssets;
using System.IO;

using Effekseer;
using Effekseer.Internal;

namespace DalraDor
{
	/// <summary> プレーンに表示するエフェクトを管理するクラス </summary>
	public class PlaneEfkGameObject : MonoBehaviour
	{


		// 基本情報
		private CsEfkPlane OwnerPlane = null;               // 自分が所属しているプレーン
		private bool clearTexture = false;					// テクスチャをクリアする

		// エフェクト情報
		private Color effColor = Color.white;				// カラー
		/// <summary>
		/// Scale copied into each newly loaded asset; the plane sets it through SetScale.
		/// </summary>
		private float effScale = 1.0f;                      // スケール
		private float effSpeed = 1.0f;                      // 再生速度
		private List<AudioClipLoaderOgg> listClip = new List<AudioClipLoaderOgg>();
		// エフェクト関係
		private EffekseerEffectAsset effectAsset = null;    // データ
		private EffekseerResourcePath effectPath = null;	// アセットから読み込んだ時のパスデータ
		private EffekseerHandle effectHandle;				// 再生用ハンドル
		private bool play = false;                          // 再生フラグ
		private bool loop = false;                          // ループフラグ

		//--------------------------------------------------
		//--------------------------------------------------
		// コールバック
		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
			// play is set by Play and cleared by ClearEffect, so this reacts when a started
			// effect's handle no longer exists, for example after its last frame has played.
			if ( play && !effectHandle.exists )
			{
				if ( loop )
				{
					Play();
				}
				else
				{
					ClearEffect();
				}
			}
		}

		void LateUpdate()
		{
			if ( effectHandle.exists && OwnerPlane != null )
			{
				// The plane's camera is inactive, so this manual render is what refreshes the
				// texture each frame.
				OwnerPlane.RenderToTexture();
			}
		}


		//--------------------------------------------------
		/// <summary> 生成時Owner情報を登録 </summary>
		public void Initialize( CsEfkPlane plane )
		{
			OwnerPlane = plane;
			effScale = 1;
		}

		/// <summary> エディター用にオブジェクト名を登録 </summary>
		public void SetName()
		{
			// Uses OwnerPlane, so call this only after Initialize.
			name = "PlaneEfk : " + OwnerPlane.KeyName;
		}

		//--------------------------------------------------
		/// <summary> 破棄 </summary>
		public void Dispose()
		{
			ClearEffect();

			OwnerPlane = null;
			GameObject.Destroy( gameObject );

			listClip.Clear();
		}

		/// <summary> エフェクト読み込み </summary>
		public bool LoadEffect( string effname )
		{
			// Clearing first stops and destroys any previous asset, so one component holds at most
			// one effect.
			ClearEffect();

			// 新規にデータを作製
			effectAsset = ScriptableObject.CreateInstance( typeof( EffekseerEffectAsset ) ) as EffekseerEffectAsset;

			// エフェクトファイル読み込み
			byte[] bytes = null;
			bytes = SingletonClass<FileManager>.Instance.ReadBytes( "EFFEKSEER" , effname );
			if ( bytes == null ) return false;   // 読み込み失敗

			effectPath = new EffekseerResourcePath();

			// Parses the resource path lists out of the effect bytes; the Load helpers below size
			// their arrays from these lists.
			if ( EffekseerEffectAsset.ReadResourcePath( bytes , ref effectPath ) == false )
			{
				return false;
			}

			// 名前を登録
			effectAsset.name = effname;
			// データを登録
			effectAsset.efkBytes = bytes;
			// スケールを登録
			effectAsset.Scale = effScale;

			// 必要なリソースをコピー
			LoadTextures();
			LoadSounds();
			LoadModels();
			LoadMaterials();

			// エフェクトを読み込んでるっぽい
			effectAsset.LoadEffect();

			return true;
		}

		public void Play()
		{
			if ( effectAsset != null )
			{
				// 再生
				var pos = transform.position;
				// Plays at the component's world position. Layer, color and speed are applied to
				// the fresh handle, since earlier Set calls only reached the previous handle.
				effectHandle = EffekseerSystem.PlayEffect( effectAsset , pos );

				// レイヤー
				effectHandle.layer = gameObject.layer;

				// カラー
				effectHandle.SetAllColor( effColor );
				// 再生速度
				effectHandle.speed = effSpeed;
				// 座標合わせ
				UpdateTransform();

				// If playback failed, play stays false so Update does not keep retrying.
				play = effectHandle.exists;
			}
		}

		public void Pause( bool pause )
		{
			if ( effectAsset != null )
			{
				// 一時停止
				effectHandle.paused = pause;
			}
		}

		public void SetLoop( bool loop )
		{
			this.loop = loop;
		}

		public bool IsPlay()
		{
			return play;
		}

		//--------------------------------------------------
		private void LoadTextures()
		{
			effectAsset.textureResources = new EffekseerTextureResource[effectPath.TexturePathList.Count];

			// テクスチャー情報
			for ( int i = 0; i < effectPath.TexturePathList.Count; i++ )
			{
				effectAsset.textureResources[i] = new EffekseerTextureResource();

				effectAsset.textureResources[i].path = effectPath.TexturePathList[i];

				// Only the file name is kept; textures come from the EFKTEX category whatever
				// folder the effect stores.
				string path = Path.GetFileName( effectAsset.textureResources[i].path );
				effectAsset.textureResources[i].texture = SingletonClass<FileManager>.Instance.ReadTexture2D( "EFKTEX" , path , true );
			}
		}

		private void LoadSounds()
		{
			effectAsset.soundResources = new EffekseerSoundResource[effectPath.SoundPathList.Count];

			// サウンド情報
			for ( int i = 0; i < effectPath.SoundPathList.Count; i++ )
			{
				effectAsset.soundResources[i] = new EffekseerSoundResource();

				effectAsset.soundResources[i].path = effectPath.SoundPathList[i];

				string path = Path.GetFileName( effectAsset.soundResources[i].path );
				AudioClipLoaderOgg audio = new AudioClipLoaderOgg( SingletonClass<FileManager>.Instance.ReadBytes( "EFKSE" , path ) , path );
				effectAsset.soundResources[i].clip = audio.audioClip;

				// 破棄しないために控える
				listClip.Add( audio );
			}
		}

		private void LoadModels()
		{
			effectAsset.modelResources = new EffekseerModelResource[effectPath.ModelPathList.Count];

			// モデル情報
			for ( int i = 0; i < effectPath.ModelPathList.Count; i++ )
			{
				effectAsset.modelResources[i] = new EffekseerModelResource();

				// The resource path gets a .asset extension while the model bytes are read by bare
				// file name from EFKMODEL; for example, "fx/ring.efkmodel" becomes path
				// "fx/ring.asset", asset name "ring" and file "ring.efkmodel".
				effectAsset.modelResources[i].path = Path.ChangeExtension( effectPath.ModelPathList[i] , ".asset" );

				string path = Path.GetFileName( effectPath.ModelPathList[i] );

				effectAsset.modelResources[i].asset = ScriptableObject.CreateInstance( typeof( EffekseerModelAsset ) ) as EffekseerModelAsset;
				effectAsset.modelResources[i].asset.name = Path.ChangeExtension( path , null );
				effectAsset.modelResources[i].asset.bytes = SingletonClass<FileManager>.Instance.ReadBytes( "EFKMODEL" , path );
			}
		}

		private void LoadMaterials()
		{

			effectAsset.materialResources = new EffekseerMaterialResource[effectPath.MaterialPathList.Count];

			// マテリアル情報
			for ( int i = 0; i < effectPath.MaterialPathList.Count; i++ )
			{
				effectAsset.materialResources[i] = new EffekseerMaterialResource();

				// Materials get only their path; no material data is read here.
				effectAsset.materialResources[i].path = effectPath.MaterialPathList[i];
			}
		}

		public void SetColor( Color col )
		{
			// 再生色
			effColor = col;
			effectHandle.SetAllColor( effColor );
		}

		public void SetScale( float scale )
		{
			effScale = scale;
			if ( effectAsset != null )
			{
				// Changes the loaded asset's scale; the value is also reused by the next
				// LoadEffect.
				effectAsset.Scale = scale;
			}
		}

		public void SetSpeed( float speed )
		{
			effSpeed = speed;
			effectHandle.speed = speed;
		}

		public void UpdateTransform()
		{
			// 再生情報
			var pos = transform.position;
			var scale = transform.lossyScale;
			var rot = transform.rotation;

			// 座標合わせ
			effectHandle.SetLocation( pos );
			// Uses lossyScale, so scaling from parents is included.
			effectHandle.SetScale( scale );
			effectHandle.SetRotation( rot );
		}

		public void ClearEffect()
		{
			effectHandle.Stop();

			if ( effectAsset != null )
			{
				GameObject.Destroy( effectAsset );
				effectAsset = null;
			}

			effectAsset = null;
			play = false;
			clearTexture = true;

			// Also wipes the owner's render texture so the last drawn frame is not left on the
			// plane.
			OwnerPlane.ClearTexture();
		}
	}
}

using System.Collections.Generic;
using UnityEngine;


namespace DalraDor.Config
{
	/// <summary>
	/// 固定サイズ
	/// </summary>
	public struct Size
	{
		public int Width;
		public int Height;
		public Size( int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	/// <summary>
	/// 固定サイズ
	/// </summary>
	public struct Vram
	{
		public int Width;
		public int Height;
		/// <summary>
		/// Both sizes default to 1024 when the arguments are left out. A default struct value, new
		/// Vram(), still gives 0 and 0.
		/// </summary>
		public Vram(int width = 1024, int height = 1024 )
		{
			Width = width;
			Height = height;
		}
	}

	/// <summary>
	/// システムについての情報
	/// </summary>
	public class SystemSetting : UnityEngine.ISerializationCallbackReceiver
	{
		/// <summary>
		/// スタート時のゲーム解像度
		/// </summary>
		[SerializeField]
		public int ScreenWidth = 1280;
		public int ScreenHeight = 720;
		/// <summary>
		/// ScreenSize is not serialized, so it is rebuilt from width and height after loading.
		/// </summary>
		[System.NonSerialized]
		public Vector2 ScreenSize = new Vector2(1280, 720);
		/// <summary>
		/// スタート時にロゴとかの演出シーンを再生したい場合に使う
		/// </summary>
		public string JumpMessage = "";
		/// <summary>
		/// log の行数上限
		/// </summary>
		public int LogLineLimit = 100;
		/// <summary>
		/// CommandReturn で返す値を入れる変数の番号
		/// </summary>
		public int LogReturnVarIndex = 519;

		/// <summary>
		/// Prefix matching is case sensitive and uses the culture-sensitive StartsWith.
		/// </summary>
		public List<string> RegistImagePrifix;

		/// <summary>
		/// マクロ切り替えモード
		/// </summary>
		public int flagSceneMode;

		public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
			ScreenSize.x = ScreenWidth;
			ScreenSize.y = ScreenHeight;
        }

		/// <summary>
		/// This returns true when the name starts with any listed prefix, and false when there is
		/// no list.
		/// </summary>
		public bool IsRegistrationImage(string name)
		{
			if (RegistImagePrifix == null)
			{
				return false;
			}
			foreach (string prifix in RegistImagePrifix)
			{
				if (name.StartsWith(prifix))
				{
					return true;
				}
			}
			return false;
		}

		public List<string> ExtraButton;

		/// <summary>
		/// The named pipe the develop tool serves; DevelopManager connects to it at start. Empty:
		/// no develop tool.
		/// </summary>
		public string DevelopPipeName = "";
	}
}

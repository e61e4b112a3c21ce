/*
 * Loads the game's configuration at start-up and writes the player-editable parts back. Each
 * section is read from a JSON file found through PackageManager. The graphic, text and effect
 * sections then look for a user copy in SaveFolder, which takes over while the package copy stays
 * attached as the default for Reset. Initialize must run before other members are used, and its
 * steps depend on one another. Save copies the live window state into Graphic and writes each
 * section back to SaveFolder.
 */
using UnityEngine;
using DalraDor.File;
using System.IO;

namespace DalraDor.Config
{
    public class ConfigData : SingletonClass<ConfigData>
    {
		/// <summary>
		/// ゲームに関する情報
		/// </summary>
		public GameInformation gameInformation;
		/// <summary>
		/// システムに関する情報
		/// </summary>
		public SystemSetting systemSetting;
        /// <summary>
        /// グラフィック関係
        /// </summary>
        public GraphicConfig Graphic;
		/// <summary>
		/// サウンド関係
		/// </summary>
		public SoundConfig Sound;
		/// <summary>
		/// テキスト関係
		/// </summary>
		public TextConfig Text;
        /// <summary>
        /// エフェクト関係
        /// </summary>
        public EffectConfig Effect;
		/// <summary>
		/// デフォルトのグラフィック関係
		/// </summary>
		public GraphicConfig DefaultGraphic;
		/// <summary>
		/// デフォルトのテキスト関係
		/// </summary>
		public TextConfig DefaultText;
		/// <summary>
		/// デフォルトのエフェクト関係
		/// </summary>
		public EffectConfig DefaultEffect;
		/// <summary>
		/// セーブ関係
		/// </summary>
		public SaveConfig SaveInfo;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
            // Game information comes first because the %Brand% and %Title% macros in the save path
            // read it. System settings must be loaded before InitializeGraphic, whose aspect fit
            // uses ScreenWidth and ScreenHeight.
            InitializeGemeInformation();
            InitializeSystemSetting();

			// InitializeSave must run before the graphic, text, effect and sound steps, since each
			// of them looks for its user file under SaveFolder.
			InitializeSave();
			InitializeGraphic();
			InitializeText();
			InitializeEffect();
			InitializeSound();
        }

        /// <summary>
        /// ゲームについての情報の初期化
        /// </summary>
        void InitializeGemeInformation()
        {
            // A missing file, or one whose text reads as null, leaves gameInformation null, and
            // the fallback below then supplies the built-in field values.
            using (var file = PackageManager.Instance.SearchFile("config/GameInfo.json", true))
            {
                if (file != null)
                {
                    string text = file.ReadString();
                    if (text != null)
                    {
                        gameInformation = JsonUtility.FromJson<GameInformation>(text);
                    }
                }
            }
            if (gameInformation == null)
            {
                gameInformation = new GameInformation();
            }
        }

        /// <summary>
        /// システムについての情報の初期化
        /// </summary>
        void InitializeSystemSetting()
        {
            using (var file = PackageManager.Instance.SearchFile("config/SystemSetting.json", true))
            {
                if (file != null)
                {
                    string text = file.ReadString();
                    if (text != null)
                    {
                        systemSetting = JsonUtility.FromJson<SystemSetting>(text);
                    }
                }
            }
            if (systemSetting == null)
            {
                systemSetting = new SystemSetting();
            }
        }

        /// <summary>
        /// グラフィックの初期化
        /// </summary>
        void InitializeGraphic()
		{
			using (var file = PackageManager.Instance.SearchFile("config/GraphicConfig.json", true))
			{
				if (file != null)
				{
					string text = file.ReadString();
					if (text != null)
					{
						DefaultGraphic = JsonUtility.FromJson<GraphicConfig>(text);
					}
				}
			}
			if (DefaultGraphic == null)
			{
				DefaultGraphic = new GraphicConfig();
			}
            
			// A user file in SaveFolder replaces the package values; without one, a fresh config
			// gets the package default copied in through Reset.
			string path = SaveFolder + "/GraphicConfig.json";
			if (System.IO.File.Exists(path) == true)
			{
				string text = System.IO.File.ReadAllText(path);
				Graphic = JsonUtility.FromJson<GraphicConfig>(text);
			}
			if (Graphic == null)
			{
				Graphic = new GraphicConfig();
                Graphic.SetDefault(DefaultGraphic);
				Graphic.Reset();
            }
            else
            {
                // A loaded user copy keeps its own values and only gets the default attached, so a
                // later Reset can return to the package values.
                Graphic.SetDefault(DefaultGraphic);
			}

			// 縦横比を固定にして表示領域を決める
			if (Screen.currentResolution.width < Graphic.WindowWidth ||
				Screen.currentResolution.height < Graphic.WindowHeight)
			{
				// This block only runs when the saved window is larger than the monitor in either
				// direction, and it keeps the game's aspect. For a 1366x768 monitor and a 1280x720
				// game, rw ≈ 1.779 > rg ≈ 1.778, so the height becomes 768 and the width (int)(768
				// × 1.778 + 0.5) = 1365. A 1280x1024 monitor has rw = 1.25, so the width becomes
				// 1280 and the height 720.
				float rw = (float)Screen.currentResolution.width / Screen.currentResolution.height;
				float rg = (float)systemSetting.ScreenWidth / systemSetting.ScreenHeight;
				if (rw > rg)
				{
					Graphic.WindowHeight = Screen.currentResolution.height;
					Graphic.WindowWidth = (int)((float)Screen.currentResolution.height * rg + 0.5f);
				}
				else
				{
                    Graphic.WindowWidth = Screen.currentResolution.width;
					Graphic.WindowHeight = (int)((float)Screen.currentResolution.width / rg + 0.5f);
				}
                // WindowSize is not serialized and is otherwise derived in OnAfterDeserialize, so
                // it is set here to match the fitted size.
                Graphic.WindowSize.x = Graphic.WindowWidth;
                Graphic.WindowSize.y = Graphic.WindowHeight;
			}
		}

		/// <summary>
		/// テキストの初期化
		/// </summary>
		void InitializeText()
		{
			using (var file = PackageManager.Instance.SearchFile("config/TextConfig.json", true))
			{
				if (file != null)
				{
					string text = file.ReadString();
					if (text != null)
					{
						DefaultText = JsonUtility.FromJson<TextConfig>(text);
					}
				}
			}
			if (DefaultText == null)
			{
				DefaultText = new TextConfig();
			}

			string path = SaveFolder + "/TextConfig.json";
			if (System.IO.File.Exists(path) == true)
			{
				string text = System.IO.File.ReadAllText(path);
				Text = JsonUtility.FromJson<TextConfig>(text);
			}
			if (Text == null)
			{
				Text = new TextConfig();
				Text.SetDefault(DefaultText);
				Text.Reset();
			}
			else
			{
				Text.SetDefault(DefaultText);
			}
        }

		/// <summary>
		/// エフェクトの初期化
		/// </summary>
		void InitializeEffect()
		{
			using (var file = PackageManager.Instance.SearchFile("config/EffectConfig.json", true))
			{
				if (file != null)
				{
					string text = file.ReadString();
					if (text != null)
					{
						DefaultEffect = JsonUtility.FromJson<EffectConfig>(text);
					}
				}
			}
			if (DefaultEffect == null)
			{
				DefaultEffect = new EffectConfig();
			}

			string path = SaveFolder + "/EffectConfig.json";
			if (System.IO.File.Exists(path) == true)
			{
				string text = System.IO.File.ReadAllText(path);
				Effect = JsonUtility.FromJson<EffectConfig>(text);
			}
			if (Effect == null)
			{
				Effect = new EffectConfig();
				Effect.SetDefault(DefaultEffect);
				Effect.Reset();
			}
			else
			{
				Effect.SetDefault(DefaultEffect);
			}
		}

		/// <summary>
		/// サウンドの初期化
		/// </summary>
		void InitializeSound()
		{
			// SoundConfig reads its package and user files in its constructor and gets SaveFolder
			// through ConfigData.Instance, so this step must stay after InitializeSave.
			Sound = new SoundConfig();
		}

		/// <summary>
		/// セーブの初期化
		/// </summary>
		void InitializeSave()
		{
			using (var file = PackageManager.Instance.SearchFile("config/SaveConfig.json", true))
			{
				if (file != null)
				{
					string text = file.ReadString();
					if (text != null)
					{
						SaveInfo = JsonUtility.FromJson<SaveConfig>(text);
					}
				}
			}
			if( SaveInfo == null )
			{
				SaveInfo = new SaveConfig();
				// Default only sets the thumbnail size; SavePath is still null here, so SaveFolder
				// keeps its initial value.
				SaveInfo.Default();
			}
			// A SaveConfig read from JSON always has a SavePath here, because its
			// OnAfterDeserialize fills an empty one with persistentDataPath.
			if (SaveInfo.SavePath != null)
			{
				SaveFolder = ExpandPathMacro(SaveInfo.SavePath);
			}
		}
		
		/// <summary>
		/// 設定ファイルを保存する
		/// </summary>
		public void Save()
		{
			// The window state comes from the running screen and the main camera's AspectCamera,
			// so the saved size follows the current window rather than the start-up values.
			// Without an AspectCamera, the size already in Graphic is written.
			Graphic.FullScreen = Screen.fullScreen;
			AspectCamera aspect = Camera.main.GetComponent<AspectCamera>();
			if( aspect != null )
			{
				Vector2Int window = aspect.GetWindowSize();
				Graphic.WindowWidth = window.x;
				Graphic.WindowHeight = window.y;
				Graphic.WindowSize = window;
			}

			SaveGraphic();
			SaveText();
			SaveEffect();
			SaveSound();
		}

		void SaveGraphic()
		{
			string text = JsonUtility.ToJson(Graphic);
			System.IO.File.WriteAllText(SaveFolder + "/GraphicConfig.json", text);
		}

		void SaveText()
		{
			string text = JsonUtility.ToJson(Text);
            System.IO.File.WriteAllText(SaveFolder + "/TextConfig.json", text);
		}

		void SaveEffect()
		{
			string text = JsonUtility.ToJson(Effect);
			System.IO.File.WriteAllText(SaveFolder + "/EffectConfig.json", text);
		}

		void SaveSound()
		{
			Sound.Save();
		}

		string ExpandPathMacro(string src)
		{
			// Replaces each %NAME% pair with GetPathMacro's result and copies the text between
			// pairs unchanged. Tracing "%APPDATA%/%Brand%": the '%' at 0 opens a macro, and the
			// one at 8 closes "%APPDATA%" and moves textStart to 9. The '%' at 10 first flushes
			// "/" and then opens the next macro, which the '%' at 16 closes. A lone '%' is never
			// closed, so the final copy from textStart keeps it and the rest as literal text.
			int length = src.Length;
			int macroStart = -1;
			int textStart = 0;
			string dst = "";
			for (int i = 0; i < length; i++)
			{
				if (src[i] == '%')
				{
					if (macroStart == -1)
					{
						macroStart = i;
						if (i != textStart)
						{
							dst += src.Substring(textStart, i - textStart);
                        }
					}
					else
					{
						string macro = src.Substring(macroStart, i - macroStart + 1);
						dst += GetPathMacro(macro);
						textStart = i + 1;
						macroStart = -1;
                    }
				}
			}
			if (textStart < length)
			{
				dst += src.Substring(textStart, length - textStart);
			}
			return dst;
		}

		string GetPathMacro(string macro)
		{
			// An unknown name comes back as given, percent signs included, so it stays in the path
			// as literal text.
			string path = macro;
			switch (macro)
			{
			case "%Brand%":
				path = gameInformation.Brand;
				break;
			case "%Title%":
				path = gameInformation.Title;
				break;
			case "%APP%":
				// %APP% and %APPDATA% cut Unity's path at its last '/', which gives the folder
				// that contains it. %APPLOCAL% uses the .NET ApplicationData special folder.
				path = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/'));
                break;
			case "%APPDATA%":
				path = Application.persistentDataPath.Substring(0, Application.persistentDataPath.LastIndexOf('/'));
				break;
			case "%APPLOCAL%":
				path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                break;
			default:
				// 該当なしはそのまま返す
                break;
			}

			return path;
		}

		/// <summary>
		/// セーブフォルダ
		/// </summary>
		public string SaveFolder { get; private set; } = Application.persistentDataPath;
	}
}

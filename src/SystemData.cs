/*
 * Singleton holding global display state: screen and window resolution, focus, pause and quit
 * flags, 2D and 3D position offsets and the current VRAMs. It converts positions between window
 * pixels and game coordinates, and Initialize sets resolution, camera and frame rate from
 * ConfigData.
 */
using DalraDor.File;
using DalraDor.Module;
using UnityEngine;

namespace DalraDor
{
	using Config;

	public class SystemData : SingletonClass<SystemData>
	{
		public enum ReferenceVram
		{
			Game,
			System,
		}

		private DalraDor system;
		private ConfigData config;

		public bool IsFocus = false;
		public bool IsPause = false;
		public bool IsQuit = false;

		private Vector2 screenResolution;
		public Vector2 ScreenResolution
		{
			get { return screenResolution; }
			set { 
				screenResolution = value;
				// Keeps ResolutionOffset in step with the resolution, so 1280x720 gives (-640,
				// 360).
				ResolutionOffset.Set(-value.x / 2, value.y / 2);
			}
		}
		public Vector2 ResolutionOffset;

		private Vector2 windowResolution;
		public Vector2 WindowResolution
		{
			get { return windowResolution; }
			set { 
				windowResolution = value;
			}
		}

		/// <summary>
		/// Converts window pixels to game coordinates by removing the camera viewport origin,
		/// scaling to the screen resolution and flipping Y. With screen 1280x720, window 1920x1080
		/// and a full viewport, (960, 540) becomes x 640 and y 360, and the flip gives 720 - 1 -
		/// 360 = 359.
		/// </summary>
		public static Vector2 GetPositionGameFromWindow(Vector2 pos)
		{
			Vector2 screen = SingletonClass<SystemData>.Instance.ScreenResolution;
			Vector2 window = SingletonClass<SystemData>.Instance.WindowResolution;
			Rect screenRect = Camera.main.rect;

			// 大雑把にゲーム画面の位置を調整
			pos.x -= window.x * screenRect.x;
			pos.y -= window.y * screenRect.y;

			// リサイズ
			pos.x = (pos.x * screen.x) / (window.x * screenRect.width);
			pos.y = (pos.y * screen.y) / (window.y * screenRect.height);
			// Y軸反転
			pos.y = screen.y - 1 - pos.y;

			return pos;
		}

		/// <summary>
		/// Undoes GetPositionGameFromWindow by running its steps in reverse: game y 359 flips to
		/// 360 and scales back to 540.
		/// </summary>
		public static Vector2 GetPositionWindowFromGame(Vector2 pos)
		{
			Vector2 screen = SingletonClass<SystemData>.Instance.ScreenResolution;
			Vector2 window = SingletonClass<SystemData>.Instance.WindowResolution;

			// Y軸反転
			pos.y = screen.y - 1 - pos.y;

			// リサイズ
			Rect screenRect = Camera.main.rect;
			pos.x = (pos.x * (window.x * screenRect.width)) / screen.x;
			pos.y = (pos.y * (window.y * screenRect.height)) / screen.y;

			// 大雑把にゲーム画面に合わせる
			pos.x += window.x * screenRect.x;
			pos.y += window.y * screenRect.y;

			return pos;
		}

		/// <summary>
		/// With vSync off, Unity honours targetFrameRate, so the game is capped at 60 fps.
		/// </summary>
		private void SetFrameRate()
		{
			// フレームレートを指定値に設定
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 60;
		}

		// 3D座標に補正をかける
		private Vector3 positionOffset3D = Vector3.zero;
		public Vector3 PositionOffset3D
		{
			get { return positionOffset3D; }
			set { positionOffset3D = value; }
		}

		// 2D座標に補正をかける
		private Vector3 positionOffset2D = new Vector2(-2000.0f, -4000.0f);
		public Vector3 PositionOffset2D
		{
			get { return positionOffset2D; }
			set { positionOffset2D = value; }
		}

		private Vector2Int vramBasePosition = new Vector2Int(0, -8000);
		public Vector2Int VramBasePosition
		{
			get { return vramBasePosition; }
		}

		public CsVram CurrentVram;
		public CsVram SystemVram;

		public void Initialize()
		{
			system = SingletonMonoBehaviour<DalraDor>.Instance;
			config = ConfigData.Instance;
			LoadSystemData();

			// 画面解像度
			ScreenResolution = config.systemSetting.ScreenSize;
			// ScreenResolution above is set through its property so ResolutionOffset updates,
			// while the window size is written straight to the field.
			windowResolution = config.Graphic.WindowSize;

			SingletonMonoBehaviour<DalraDor>.Instance.ChangeResolution(
				screenResolution, windowResolution, config.Graphic.FullScreen);

			Debug.Log($"Screen Resolution : {screenResolution}");
			Debug.Log($"Window Resolution : {windowResolution}");

			// カメラ設定
			system.MainCamera.orthographicSize = (ScreenResolution.y - 1) / 2;
			// The orthographic size set just above, (h - 1) / 2 or 359.5 for 720, makes one world
			// unit about one screen pixel; the aspect ratio matches the screen resolution.
			system.MainCamera.aspect = ScreenResolution.x / ScreenResolution.y;

			SetFrameRate();
		}

		public void LoadSystemData()
		{
		}

		public void SaveSystemData()
		{
			ConfigData.Instance.Save();

			// Global save data is written only once a save manager exists; the config is saved in
			// either case.
			if (ModuleDalraDor2.DalraDor2.SaveManager != null)
			{
				ModuleDalraDor2.DalraDor2.SaveGlobalData();
			}
		}
	}
}

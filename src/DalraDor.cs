/*
 * Unity singleton component that boots the engine and drives its frame loop. Awake sets the
 * package path and finds the AspectCamera; only the first instance then runs InitializeDalraDor,
 * which builds the data singletons, layer sets, resources, motion table, develop tool and modules
 * in a fixed order. Start initializes the modules and records the window size. Update polls for
 * resizes and then runs input, data, managers, modules and the develop tool, and it sets a flag so
 * the next FixedUpdate calls the modules' BeforeUpdate. Resolution changes and develop-tool scene
 * jumps are routed through this class.
 */
using System;
using System.Runtime.InteropServices;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Develop;
using DalraDor.File;
using DalraDor.Module;
using DalraDor.Motion;
using DalraDor.Script;
using DalraDor.Utility;
using DalraDor.Value;
using UnityEngine;

namespace DalraDor
{
	public class DalraDor : SingletonMonoBehaviour<DalraDor>
	{
		/// <summary>
		/// Win32 imports used by SetWindowTitle to find the player window by its title and rename
		/// it.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr FindWindow(string className, string windowName);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern bool SetWindowText(IntPtr hwnd, string txt);

		public GameObject LayerSetGameObject { get; private set; }

		public GameObject VramGameObject { get; private set; }

		public Camera MainCamera { get; private set; }

		public DevelopBase Develop { get; private set; }

		/// <summary>
		/// Seconds since the previous frame, as passed to the modules and script models; it is zero
		/// on the first Update.
		/// </summary>
		public float DeltaTime { get; private set; }

		private void Awake()
		{
			PackageManager.InitializeInstance(this.GetCurrentDataPath());
			AspectCamera aspectCamera = UnityEngine.Object.FindObjectOfType<AspectCamera>();
			// With no AspectCamera in the scene, Awake stops here, so MainCamera stays unset and
			// InitializeDalraDor does not run.
			if (aspectCamera == null)
			{
				return;
			}
			this.MainCamera = aspectCamera.GetCamera();
			// A second copy destroys itself after the package path is set, so only the first
			// instance ever runs InitializeDalraDor.
			if (SingletonMonoBehaviour<DalraDor>.Instance != this)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			this.InitializeDalraDor();
		}

		public bool isModuleInitialized { get; private set; }

		private void Start()
		{
			// The flag limits moduleManager.Initialize to one call and lets other code check
			// whether the modules are ready.
			if (!this.isModuleInitialized)
			{
				this.moduleManager.Initialize();
				this.isModuleInitialized = true;
			}
			KeyManager<PlaneManager, CsPlaneBase>.Instance.Invalidate();
			// Records the starting size so that the first CheckChangeWindowSize in Update does not
			// report the default zero size as a resize.
			this.StoreWindowSize();
		}

		public uint FrameCount { get; private set; }

		private void Update()
		{
			// The resize check runs first, so resolution handlers see the new size before this
			// frame's other updates.
			this.CheckChangeWindowSize();
			this.DeltaTime = Time.deltaTime;
			// The first frame reports zero elapsed time, so time-based updates do not jump by
			// whatever Time.deltaTime holds at startup.
			if (this.isFirstUpdate)
			{
				this.DeltaTime = 0f;
				this.isFirstUpdate = false;
			}
			// Layer input is polled only while the application has focus, as tracked by
			// OnApplicationFocus.
			if (this.SystemData != null && this.SystemData.IsFocus)
			{
				SingletonClass<LayerInputManager>.Instance.Update();
			}
			if (this.GlobalData != null)
			{
				this.GlobalData.Update();
			}
			KeyManager<RelativeStatusManager, RelativeStatus>.Instance.Update();
			this.moduleManager.Update(this.DeltaTime);
			SingletonClass<ScriptModelManager>.Instance.Update(this.DeltaTime);
			KeyManager<VramManager, CsVram>.Instance.Update();
			SingletonClass<DevelopManager>.Instance.Update();
			this.Develop.Update(this.DeltaTime);
			// Marks that a frame ran so the next FixedUpdate calls BeforeUpdate; when several
			// FixedUpdates fall between two Updates, only the first one calls it.
			this.isUpdate = true;
			// A scene requested through SelectScene takes effect here, after the frame's updates,
			// rather than when it was requested.
			this.CheckChangeScene();
			// Unsigned counter; in the default unchecked context it wraps to 0 after uint.MaxValue
			// frames.
			this.FrameCount += 1U;
		}

		private void FixedUpdate()
		{
			if (this.isUpdate)
			{
				this.moduleManager.BeforeUpdate();
				this.isUpdate = false;
			}
		}

		private void OnApplicationPause(bool pause)
		{
			if (this.SystemData != null)
			{
				this.SystemData.IsPause = pause;
			}
		}

		private void OnApplicationFocus(bool focus)
		{
			if (this.SystemData != null)
			{
				this.SystemData.IsFocus = focus;
			}
		}

		private void OnApplicationQuit()
		{
			if (this.SystemData != null)
			{
				// System data is saved before IsQuit is set, and DebugQuit checks IsQuit, so a
				// quit request from the develop tool does not call Application.Quit again during
				// shutdown.
				this.SystemData.SaveSystemData();
				this.SystemData.IsQuit = true;
			}
			SingletonClass<DevelopManager>.Instance.End();
			this.Develop.EndDebug();
		}

		/// <summary>
		/// Requires SystemData to be set; Start calls this after InitializeDalraDor.
		/// </summary>
		private void StoreWindowSize()
		{
			this.nowScreenSize = new Vector2Int(Screen.width, Screen.height);
			this.SystemData.WindowResolution = this.nowScreenSize;
		}

		private void CheckChangeWindowSize()
		{
			// Compares against the last stored size; StoreWindowSize updates it before the event
			// fires, so handlers reading SystemData.WindowResolution already see the new value.
			if (this.nowScreenSize.x == Screen.width && this.nowScreenSize.y == Screen.height)
			{
				return;
			}
			Vector2Int oldSize = this.nowScreenSize;
			this.StoreWindowSize();
			// For a change from 1280x720 to 1920x1080, the event carries new (1920, 1080) and old
			// (1280, 720).
			ResolutionEventArgs e = new ResolutionEventArgs(this.nowScreenSize, oldSize);
			this.DalraDorEvent.CallResolutionEvent(this, e);
		}

		public void ChangeWindowResolution(Vector2 windowResolution, bool fullScreen = false)
		{
			// Returns early when the requested size equals the stored one, so a repeat call skips
			// the layer-set resize and Screen.SetResolution.
			if (this.SystemData.WindowResolution == windowResolution)
			{
				return;
			}
			// The stored screen resolution is kept; only the window size changes.
			Vector2 screenResolution = this.SystemData.ScreenResolution;
			this.ChangeResolution(screenResolution, windowResolution, fullScreen);
		}

		public void ChangeResolution(Vector2 screenResolution, Vector2 windowResolution, bool fullscreen)
		{
			// SystemData and the layer sets are updated on every platform; only Windows, macOS and
			// Linux standalone players go on to resize the real window.
			this.SystemData.ScreenResolution = screenResolution;
			this.SystemData.WindowResolution = windowResolution;
			KeyManager<LayerSetManager, CsLayerSet>.Instance.ChangeResolution(screenResolution);
			if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.LinuxPlayer)
			{
				return;
			}
			this.SystemData.WindowResolution = windowResolution;
			Vector2 windowSize = windowResolution;
			// In full screen the window takes the screen resolution: with window 1280x720, screen
			// 1920x1080 and fullscreen true, the call is SetResolution(1920, 1080, true).
			if (fullscreen)
			{
				windowSize = screenResolution;
			}
			// The float-to-int casts truncate any fractional size toward zero.
			Screen.SetResolution((int)windowSize.x, (int)windowSize.y, fullscreen);
		}

		public Vector2 GetResolution()
		{
			// Reports the monitor's current resolution from Screen.currentResolution, not the
			// window size.
			return new Vector2((float)Screen.currentResolution.width, (float)Screen.currentResolution.height);
		}

		public void SetSelectScriptModel(ScriptModel scriptModel)
		{
			this.Develop.SetSelectScriptModel(scriptModel);
			SingletonClass<DevelopManager>.Instance.DisplayLabel();
		}

		private void InitializePlatform()
		{
			// The platform is set to WindowsDevice whatever the player runs on, and
			// DevelopManager.Initialize reads it to decide whether to open the develop pipe.
			global::DalraDor.Platform.Platform.Set(global::DalraDor.Platform.Platform.platform.WindowsDevice);
		}

		/// <summary>
		/// The path is the folder above the data folder plus "DalraDor"; for example
		/// "/game/App_Data" becomes "/game/DalraDor".
		/// </summary>
		private string GetCurrentDataPath()
		{
			string currentPath = Application.dataPath;
			// If dataPath contains no '/', LastIndexOf returns -1 and the result is just
			// "DalraDor".
			return currentPath.Substring(0, currentPath.LastIndexOf('/') + 1) + "DalraDor";
		}

		/// <summary>
		/// The order matters: CreateLayerSet reads SystemData position offsets, so SystemData must
		/// be initialized first, and InitializeDevelopTool leads to DevelopManager reading
		/// ConfigData and this component's view objects.
		/// </summary>
		private void InitializeDalraDor()
		{
			this.InitializePlatform();
			this.InitializeFileSystem();
			this.VariableData = SingletonClass<VariableData>.Instance;
			this.VariableData.Initialize();
			this.ConfigData = SingletonClass<ConfigData>.Instance;
			this.ConfigData.Initialize();
			this.SystemData = SingletonClass<SystemData>.Instance;
			this.SystemData.Initialize();
			this.GlobalData = SingletonClass<GlobalData>.Instance;
			this.GlobalData.Initialize();
			SingletonMonoBehaviour<AudioManager>.Instance.Initialize();
			this.LayerSetGameObject = this.gameObject.CreateChild("LayerSet");
			this.VramGameObject = this.gameObject.CreateChild("VRAM");
			// Layer sets already in the scene are registered before CreateLayerSet, which builds a
			// child layer set only for each default that is still null afterwards.
			CsLayerSet[] layerSets = UnityEngine.Object.FindObjectsOfType<CsLayerSet>();
			KeyManager<LayerSetManager, CsLayerSet>.Instance.Initialize(layerSets);
			this.CreateLayerSet();
			this.MessageManager = SingletonMonoBehaviour<MessageManager>.Instance;
			this.SoundManager = SingletonMonoBehaviour<AudioManager>.Instance;
			SingletonClass<PlaneController>.Instance.Initialize();
			SingletonClass<GraphicController>.Instance.Initialize();
			this.Resource = SystemResource.Instance;
			this.Resource.Initialize();
			SingletonClass<MotionTable>.Instance.Initialize();
			this.InitializeDevelopTool();
			this.ModuleLoad();
			this.CreateLayer();
		}

		private void DebugQuit(DevelopEventArgs e)
		{
			if (this.SystemData.IsQuit)
			{
				return;
			}
			Application.Quit();
		}

		private void CreateLayerSet()
		{
			LayerSetManager layerSetManager = KeyManager<LayerSetManager, CsLayerSet>.Instance;
			// Each missing default gets its own child object; the 2D, novel and fes sets use
			// PositionOffset2D, the 3D set uses PositionOffset3D, and the UI set gets no offset.
			if (layerSetManager.DefaultVisual2DLayerSet == null)
			{
				Visual2DLayerSet layerSet = this.gameObject.CreateChild("VisualLayerSet2D").AddComponent<Visual2DLayerSet>();
				layerSet.SetOffsetWorldPosition(this.SystemData.PositionOffset2D);
				layerSetManager.SetDefaultLayerSet(layerSet, true);
			}
			if (layerSetManager.DefaultVisual3DLayerSet == null)
			{
				Visual3DLayerSet visual3DLayerSet = this.gameObject.CreateChild("VisualLayerSet3D").AddComponent<Visual3DLayerSet>();
				visual3DLayerSet.SetOffsetWorldPosition(this.SystemData.PositionOffset3D);
				layerSetManager.SetDefaultLayerSet(visual3DLayerSet, true);
			}
			if (layerSetManager.DefaultNovelLayerSet == null)
			{
				NovelLayerSet novelLayerSet = this.gameObject.CreateChild("NovelLayerSet").AddComponent<NovelLayerSet>();
				novelLayerSet.SetOffsetWorldPosition(this.SystemData.PositionOffset2D);
				layerSetManager.SetDefaultLayerSet(novelLayerSet, true);
			}
			if (layerSetManager.DefaultUILayerSet == null)
			{
				GameObject uiLayerSetObject = this.gameObject.CreateChild("UILayerSet");
				layerSetManager.SetDefaultLayerSet(uiLayerSetObject.AddComponent<UILayerSet>(), true);
			}
			if (layerSetManager.DefaultFesLayerSet == null)
			{
				FesLayerSet fesLayerSet = this.gameObject.CreateChild("FesLayerSet2D").AddComponent<FesLayerSet>();
				fesLayerSet.SetOffsetWorldPosition(this.SystemData.PositionOffset2D);
				layerSetManager.SetDefaultLayerSet(fesLayerSet, true);
			}
		}

		private void CreateLayer()
		{
			SystemData systemData = SingletonClass<SystemData>.Instance;
			LayerSetManager layerSetManager = KeyManager<LayerSetManager, CsLayerSet>.Instance;
		}

		public void CheckChangeScene()
		{
			// Clears the pending label so the develop event fires once per request; if SelectScene
			// is called twice in one frame, only the last label is used.
			if (this.SelectedLabel != null)
			{
				this.Develop.CallEventSelectScene(this.SelectedLabel);
				this.SelectedLabel = null;
			}
		}

		public void SelectScene(LabelInfo label)
		{
			// Only stores the label, so a request from DevelopClient's background thread is
			// carried out later by CheckChangeScene in the main Update loop.
			this.SelectedLabel = label;
		}

		public void SetSceneName(string sceneName)
		{
			DebugInfo debugInfo = SingletonClass<DevelopManager>.Instance.DebugInfo;
			if (debugInfo == null)
			{
				return;
			}
			debugInfo.SetScriptScene(sceneName);
		}

		public void SetWindowTitle(string title)
		{
			// Looks up the top-level window whose title equals Application.productName, with any
			// window class, and sets its text.
			DalraDor.SetWindowText(DalraDor.FindWindow(null, Application.productName), title);
		}

		private void InitializeFileSystem()
		{
			this.GetCurrentDataPath();
			// Packages are opened from the folder that GetCurrentDataPath computes, and the folder
			// table is read only after they are opened.
			SingletonClass<PackageManager>.Instance.OpenPackages("", this.GetCurrentDataPath(), "DradetraPack_CipherKey");
			SingletonClass<FileManager>.Instance.ReadInfoTable("config/folder.json");
			SingletonClass<ScriptModelManager>.Instance.Initialize();
			// Constructed only for what its constructor does; the instance is not kept.
			new ScriptSetup();
		}

		private void ModuleLoad()
		{
			// ModuleDalraDor2 is stored in a field as well as added, and it is added before
			// ModuleFeScript.
			this.moduleDalraDor2 = new ModuleDalraDor2();
			this.moduleManager.Add(this.moduleDalraDor2);
			this.moduleManager.Add(new ModuleFeScript());
		}

		private void InitializeDevelopTool()
		{
			this.Develop = new DevelopBase();
			// The develop tool's quit and scene-select events are wired to this instance before
			// DevelopManager starts, which may open the pipe client.
			DevelopBase.EventQuitSystem += this.DebugQuit;
			DevelopBase.EventSelectScene += this.EventSelectScene;
			SingletonClass<DevelopManager>.Instance.Initialize(this.Develop);
		}

		private void EventSelectScene(DevelopEventArgs e)
		{
			// Resets the default novel layer set each time the develop tool jumps to a scene.
			KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultNovelLayerSet.Reset();
		}

		/// <summary>
		/// Event hub for resolution changes, which CheckChangeWindowSize raises.
		/// </summary>
		public DalraDorEvent DalraDorEvent = SingletonClass<DalraDorEvent>.Instance;

		public global::DalraDor.Module.ModuleManager moduleManager = SingletonClass<global::DalraDor.Module.ModuleManager>.Instance;

		public global::DalraDor.Config.ConfigData ConfigData;

		public SystemData SystemData;

		public GlobalData GlobalData;

		public SystemResource Resource;

		public VariableData VariableData;

		public MessageManager MessageManager;

		public AudioManager SoundManager;

		public GameObject SceneSelectObject;

		public GameObject VisualStatusViewObject;

		/// <summary>
		/// Scene requested by SelectScene and pending until CheckChangeScene; null when nothing is
		/// pending.
		/// </summary>
		private LabelInfo SelectedLabel;

		public bool returnTitle;

		public global::DalraDor.Module.ModuleDalraDor2 moduleDalraDor2;

		/// <summary>
		/// Set in Update and cleared by FixedUpdate after it calls BeforeUpdate.
		/// </summary>
		private bool isUpdate;

		/// <summary>
		/// Last screen size seen, compared with Screen each frame to detect a resize.
		/// </summary>
		private Vector2Int nowScreenSize;

		private bool isFirstUpdate = true;
	}
}

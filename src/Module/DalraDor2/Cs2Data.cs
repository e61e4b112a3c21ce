using System.Collections.Generic;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Module.Setting;
using DalraDor.Script;
using UnityEngine;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// The state of the CS2 scene that outlives a scene file: the message window, the command
	/// player, the flow stack, the route and backlog, play modes, the command tables, and the
	/// scene's planes and top mask. Cs2Player makes it once and hands it on from scene file to
	/// scene file with SetPlayer.
	/// </summary>
	public class Cs2Data
	{
		/// <summary>
		/// The save/load screen's script.
		/// </summary>
		public static string scriptSaveLoad { get; private set; } = "saveload";

		/// <summary>
		/// The config screen's script.
		/// </summary>
		public static string scriptConfig { get; private set; } = "config";

		public Cs2Player cs2Player { get; private set; }
		public Cs2MessageWindow messageWindow { get; private set; }
		public NovelCommand novelCommand { get; private set; }
		public Cs2FlowManager flowManager { get; private set; }
		public GlobalMotionManager globalMotionManager { get; private set; }
		public SceneRoutePathInformation routePathInfo { get; private set; } = new SceneRoutePathInformation();
		public WndInfo wndInfo { get; private set; } = new WndInfo();
		public NameTable nameTable { get; private set; } = new NameTable();
		public IntMap intMap { get; private set; } = new IntMap();
		public GlobalMode GlobalMode { get; private set; }
		public Cs2CommandTable mainCommand { get; private set; }
		public Cs2CommandTable soundCommand { get; private set; }
		public DesyncFes[] desyncFes { get; private set; } = new DesyncFes[4];
		public Cs2LayerGroup layerGroup { get; private set; } = new Cs2LayerGroup();

		/// <summary>
		/// A black plane over the whole screen for the flows' fades; hidden until a flow shows it.
		/// </summary>
		public CsColorPlane planeTopMask { get; private set; }

		/// <summary>
		/// The scene camera; the scene adds no camera of its own.
		/// </summary>
		public CsObject cs2Camera2D { get; private set; }

		public Cs2LogInfo logInfo { get; set; }

		public KeySkipStatus KeySkip { get; set; } = KeySkipStatus.On;
		public bool modeAutoNext { get; set; }
		public bool modeReadSkip { get; set; }
		public bool playModeKaisou { get; set; }
		public bool autoFace { get; set; }
		public bool setFace { get; set; }
		public bool updateImage { get; set; }
		public bool ForceMesWndDel { get; set; }
		public bool firstPcmPlay { get; set; }
		public bool canQLoad { get; private set; }
		public float remainAutoTime { get; set; }
		public int calculatedAutoMessageLength { get; set; }
		public float waitPcmTagTime { get; set; }
		public int loadDataNo { get; set; }
		public int parentBgButtonPriority { get; set; } = 1000;
		public string currentMessageName { get; set; }
		public byte[] saveThumbnail { get; set; }

		/// <summary>
		/// Fields: a load writes into them.
		/// </summary>
		public SceneRoutePathInformation.RawPosition beforeSelInfo;
		public Color32 currentTone = new Color32(100, 100, 100, 255);

		public int logReturnCurrentIndex { get; set; }
		public int logReturnTargetIndex { get; set; }
		public int logReturnStep { get; set; }
		public SceneRoutePathInformation.InitializeNode logReturnInitializeNode { get; set; }
		public string logReturnRouteFile { get; set; }

		/// <summary>
		/// What the flows play is kept on the player, which the commands reach through here.
		/// </summary>
		public string playFesFileName
		{
			get { return this.cs2Player.playFesFileName; }
			set { this.cs2Player.playFesFileName = value; }
		}

		public string playMovieFileName
		{
			get { return this.cs2Player.playMovieFileName; }
			set { this.cs2Player.playMovieFileName = value; }
		}

		public int playMovieCancelFlag
		{
			get { return this.cs2Player.playMovieCancelFlag; }
			set { this.cs2Player.playMovieCancelFlag = value; }
		}

		public List<Cs2Player.SelectParam> selectParam
		{
			get { return this.cs2Player.selectParam; }
			set { this.cs2Player.selectParam = value; }
		}

		public Cs2Data(Cs2Player player)
		{
			this.cs2Player = player;
			this.GlobalMode = new GlobalMode(SingletonClass<ModuleManager>.Instance.GetModule<ModuleDalraDor2>(), true);
			this.beforeSelInfo.index = -1;
			this.soundCommand = Cs2SoundCommand.Create();
			this.mainCommand = Cs2MainCommand.Create(this.soundCommand);
			this.globalMotionManager = new GlobalMotionManager(this);
			this.ResetPlane();
			this.CreateTopMask();
			this.novelCommand = new NovelCommand();
			this.flowManager = new Cs2FlowManager(player.GetTask());
			this.messageWindow = new Cs2MessageWindow(player, this);
			// The face picture is the window's reference graphic 0 (its bank): MES_SETFACE shows it.
			CsGraphic face = GraphicManager.Instance[GraphicManager.Instance.GetKeyString(GraphicType.Fw, 0)];
			face.referenceId = 0;
			this.messageWindow.SetReferenceGraphic(face);
			for (int i = 0; i < this.desyncFes.Length; i++)
			{
				this.desyncFes[i] = new DesyncFes();
				this.desyncFes[i].Initialize(this);
			}
			this.CheckCanQLoad();
		}

		/// <summary>
		/// Binds the scene to the player of the scene file that now runs.
		/// </summary>
		public void SetPlayer(Cs2Player player)
		{
			this.cs2Player = player;
			this.flowManager.ChangeTask(player.GetTask());
			this.novelCommand.ChangePlayer(player);
		}

		/// <summary>
		/// Maps a plane priority to depth: priority 65000 is at 0, each 100 lower one unit
		/// further back.
		/// </summary>
		public float PlanePriorityToZ(float priority)
		{
			return -((65000.0f - priority) / 100.0f);
		}

		/// <summary>
		/// Whether the newest quick save can be loaded.
		/// </summary>
		public void CheckCanQLoad()
		{
			int no = ModuleDalraDor2.DalraDor2.saveInformation.NewestQuickSaveNo();
			this.canQLoad = no != -1 && ModuleDalraDor2.DalraDor2.SaveManager.IsExistSaveFile(no);
		}

		/// <summary>
		/// Sets up the scene's planes as vram.xml lays them out on the game VRAM ("pl N"), the
		/// bg, cg, eg and fg graphics on the planes vram.xml binds them to, and the empty effect
		/// planes ("epl N"); a plane or graphic that exists is cleared and laid out again.
		/// </summary>
		public void ResetPlane()
		{
			VramInfo vramInfo = ModuleDalraDor2.DalraDor2.vramInfo;
			PlaneManager planeManager = KeyManager<PlaneManager, CsPlaneBase>.Instance;
			CsLayer rootLayer = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;
			for (int i = 0; i < vramInfo.listPlane.Count; i++)
			{
				VramInfo.Plane info = vramInfo.listPlane[i];
				string key = planeManager.GetKeyString(i);
				CsPlane plane = planeManager.ContainsKey(key) ? planeManager[key] as CsPlane : null;
				if (plane == null)
				{
					plane = new CsPlane();
					planeManager.Add(key, plane);
					plane.SetParentLayer(rootLayer);
				}
				plane.ClearPlane();
				plane.SetVram(SystemData.Instance.CurrentVram, new Vector2Int((int)info.vram.x, (int)info.vram.y), new Vector2Int((int)info.size.x, (int)info.size.y));
				plane.SetStatusAnchor(info.posAnchor);
				plane.SetStatusPosition(new Vector3(info.posView.x, info.posView.y, this.PlanePriorityToZ(10000 + i)));
				plane.SetStatusShift(info.shift);
				plane.SetStatusDisplay(info.disp);
				plane.UpdateStatus();
			}
			GraphicManager graphicManager = KeyManager<GraphicManager, CsGraphic>.Instance;
			GraphicController graphicController = SingletonClass<GraphicController>.Instance;
			var images = new Dictionary<GraphicType, List<VramInfo.Image>>
			{
				{ GraphicType.Bg, vramInfo.listImageBG },
				{ GraphicType.Cg, vramInfo.listImageCG },
				{ GraphicType.Eg, vramInfo.listImageEG },
				{ GraphicType.Fg, vramInfo.listImageFG },
			};
			foreach (var pair in images)
			{
				for (int i = 0; i < pair.Value.Count; i++)
				{
					string key = graphicManager.GetKeyString(pair.Key, i);
					graphicController.CommandCreate(key);
					if (pair.Value[i] != null)
					{
						graphicManager[key].SetDefaultLinkPlane(planeManager.GetKeyString(pair.Value[i].attachPlane));
					}
				}
			}
			graphicController.CommandCreate(graphicManager.GetKeyString(GraphicType.Fw, 0));
			EplPlaneManager eplPlaneManager = KeyManager<EplPlaneManager, CsEplPlane>.Instance;
			for (int i = 0; i < GraphicType.Epl.MaxCount(); i++)
			{
				string key = eplPlaneManager.GetKeyString(i);
				if (!eplPlaneManager.ContainsKey(key))
				{
					SingletonClass<EplPlaneController>.Instance.CommandCreateEmpty(key);
					eplPlaneManager[key].SetParentLayer(rootLayer);
				}
			}
		}

		private void CreateTopMask()
		{
			Vector2 screen = SystemData.Instance.ScreenResolution;
			this.planeTopMask = new CsColorPlane();
			this.planeTopMask.SetSize(new Vector2Int((int)screen.x, (int)screen.y));
			this.planeTopMask.SetStatusPosition(new Vector3(0, 0, this.PlanePriorityToZ(60000)));
			this.planeTopMask.SetStatusColor(new Color32(0, 0, 0, 0));
			this.planeTopMask.SetStatusDisplay(false);
			this.planeTopMask.SetParentLayer(KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer);
			this.planeTopMask.UpdateStatus();
		}

		/// <summary>
		/// Called by the load flow once a save is read: the window shows the loaded state.
		/// </summary>
		public void OnAfterLoad()
		{
			this.messageWindow.ChangeWindow(this.cs2Player.GetCurrentMode(this));
			this.CheckCanQLoad();
		}

		/// <summary>
		/// Ends the scene: its windows, screens, motions, graphics and planes go.
		/// </summary>
		public void Dispose()
		{
			this.messageWindow.Dispose();
			foreach (DesyncFes fes in this.desyncFes)
			{
				fes.Initialize(this);
			}
			this.flowManager.Dispose();
			// A running transition is only marked finished; the update after releases its planes.
			this.globalMotionManager.Dispose();
			this.globalMotionManager.Update(0f);
			this.planeTopMask.Dispose();
			SingletonClass<GraphicController>.Instance.CommandRemoveAll();
			SingletonClass<EplPlaneController>.Instance.CommandRemoveAll();
			PlaneManager planeManager = KeyManager<PlaneManager, CsPlaneBase>.Instance;
			for (int i = 0; i < ModuleDalraDor2.DalraDor2.vramInfo.listPlane.Count; i++)
			{
				string key = planeManager.GetKeyString(i);
				if (planeManager.ContainsKey(key))
				{
					planeManager[key].Dispose();
					planeManager.Remove(key);
				}
			}
		}
	}
}

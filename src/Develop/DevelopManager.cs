/*
 * Singleton that coordinates development aids: the scene-select and visual-status views taken from
 * DalraDor, a VRAM view, the named-pipe DevelopClient on Windows platforms, debug text export and
 * scene-list reloading. Initialize must run after DalraDor has set ConfigData and its view
 * objects, because it reads both. DalraDor calls Update each frame to poll the scene list's toggle
 * and calls End on quit to stop the pipe client. Scene-list refreshes go through the current
 * script model's LabelManager, which loads labels when needed and refreshes the view from its load
 * callback. Further helpers exercise Python scripting, pixel reads, save and load, and graphic
 * status sync.
 */
using System.Collections.Generic;
using DalraDor.File;
using DalraDor.Module;
using DalraDor.Script;
using DalraDor.Status;
using DalraDor.Utility;
using IronPython.Runtime;
using UnityEngine;

namespace DalraDor.Develop
{
	public class DevelopManager : SingletonClass<DevelopManager>
	{
		public DebugInfo DebugInfo { get; } = new DebugInfo();

		public DevelopBase developBase { get; private set; }

		/// <summary>
		/// The views are optional; they stay null when DalraDor has no objects assigned for them.
		/// </summary>
		public void Initialize(DevelopBase _developBase)
		{
			this.developBase = _developBase;
			GameObject sceneSelectObject = SingletonMonoBehaviour<DalraDor>.Instance.SceneSelectObject;
			if (sceneSelectObject != null)
			{
				this.sceneSelectView = sceneSelectObject.GetComponent<SceneSelectView>();
			}
			sceneSelectObject = SingletonMonoBehaviour<DalraDor>.Instance.VisualStatusViewObject;
			if (sceneSelectObject != null)
			{
				this.visualStatusView = sceneSelectObject.GetComponent<VisualStatusView>();
			}
			this.vramView = new VramView();
			// DalraDor sets the platform to WindowsDevice before this runs, so the pipe setup is
			// reached in that setup.
			if (global::DalraDor.Platform.Platform.Get() == global::DalraDor.Platform.Platform.platform.WindowsDevice || global::DalraDor.Platform.Platform.Get() == global::DalraDor.Platform.Platform.platform.WindowsEditor)
			{
				this.WindowsInitialize();
			}
			this.TestInit();
		}

		/// <summary>
		/// Connects to the develop tool when SystemSetting names its pipe; with no name no client
		/// starts.
		/// </summary>
		private void WindowsInitialize()
		{
			string pipeName = SingletonClass<global::DalraDor.Config.ConfigData>.Instance.systemSetting.DevelopPipeName;
			if (!string.IsNullOrEmpty(pipeName))
			{
				this.developClient = new DevelopClient(pipeName);
			}
		}

		public void End()
		{
			// Nothing happens when no pipe name was configured and no client exists.
			this.developClient?.End();
		}

		/// <summary>
		/// The scene list cannot watch its own toggle key while it is hidden, so it is asked here
		/// each frame.
		/// </summary>
		public void Update()
		{
			if (this.sceneSelectView != null)
			{
				this.sceneSelectView.CheckToggleDisplay();
			}
		}

		public void TestPython2()
		{
			Debug.Log("python test");
			// python is assigned before compiling, so after one attempt, successful or not, later
			// calls only log and return.
			if (this.python != null)
			{
				return;
			}
			FileTag fileTag = new FileTag("PYTHON", "");
			string fileName = "pytest";
			string source = fileTag.ReadFile(fileName);
			if (source == null)
			{
				Debug.Log("python script read error");
				return;
			}
			this.python = new PythonInstance();
			this.python.SetSourceFileName(fileName);
			if (!this.python.LoadWithExecute(source))
			{
				Debug.Log("python script compile error");
				return;
			}
			this.python.CallAction("test");
		}

		public void SetDebugInfo()
		{
			string debugText = DebugInfo.GetDebugText();
			Debug.Log(debugText);
			// The text also goes to the system clipboard.
			GUIUtility.systemCopyBuffer = debugText;
		}

		public void ReloadLabel()
		{
			LabelManager labelManager = this.developBase.CurrentScriptModel.LoaderModel.LabelManager;
			// Shows the loading state, then registers the refresh callback before checking
			// IsLoading, so a load already in progress also refreshes the list when it ends.
			this.UpdatingSceneList();
			bool isLoading = labelManager.IsLoading;
			labelManager.SetLoadingEndCallback(delegate()
			{
				this.UpdateSceneList();
			});
			if (isLoading)
			{
				// A load already under way is not restarted; the callback just set refreshes the
				// list when it finishes.
				return;
			}
			labelManager.EnumerateLabels();
		}

		public void DisplayLabel()
		{
			// If labels are not loaded, a reload is started and its callback shows the list;
			// otherwise the list is shown at once.
			if (!this.developBase.CurrentScriptModel.LoaderModel.LabelManager.IsOK)
			{
				this.ReloadLabel();
				return;
			}
			this.UpdateSceneList();
		}

		public void UpdatingSceneList()
		{
			if (this.sceneSelectView != null)
			{
				this.sceneSelectView.UpdatingSceneList();
			}
		}

		public void UpdateSceneList()
		{
			if (this.sceneSelectView != null)
			{
				this.sceneSelectView.UpdateSceneList();
			}
		}

		private global::DalraDor.Module.ModuleDalraDor2 GetDalraDor2()
		{
			// Looked up from the module manager on first use and cached afterwards.
			if (this.cs2 == null)
			{
				this.cs2 = SingletonClass<global::DalraDor.Module.ModuleManager>.Instance.GetModule<global::DalraDor.Module.ModuleDalraDor2>();
			}
			return this.cs2;
		}

		public void MessageBox(string title, string message)
		{
		}

		private void TestInit()
		{
			SaveLoadManager instance = SingletonClass<SaveLoadManager>.Instance;
		}

		private void TestF1()
		{
			this.TestGetPixel();
		}

		private void TestGetPixel()
		{
			CsGraphicAtrasTexture csGraphicAtrasTexture = new CsGraphicAtrasTexture();
			csGraphicAtrasTexture.IsTextureReadable = true;
			if (!csGraphicAtrasTexture.ReadFile("gg_colortest"))
			{
				Debug.Log("read file error");
				return;
			}
			List<Vector2> testPoints = new List<Vector2>
			{
				new Vector2(0f, 0f),
				new Vector2(160f, 100f),
				new Vector2(315f, 200f),
				new Vector2(316f, 200f),
				new Vector2(317f, 200f),
				new Vector2(318f, 200f),
				new Vector2(320f, 200f),
				new Vector2(480f, 300f),
				new Vector2(1120f, 0f)
			};
			using (List<Vector2>.Enumerator enumerator = testPoints.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Vector2 point = enumerator.Current;
					Color32 color32;
					// Only points that fall outside are logged; the colors read are not used.
					if (!csGraphicAtrasTexture.TryGetPixelByOffset(point, out color32, 128))
					{
						Debug.Log("point outside");
					}
				}
			}
			csGraphicAtrasTexture.Dispose();
		}

		private void TestPython()
		{
			FileTag fileTag = new FileTag("PYTHON", "");
			string text = fileTag.ReadFile("test01");
			if (text == null)
			{
				Debug.Log("python script read error");
				return;
			}
			string text2 = fileTag.ReadFile("test02");
			if (text2 == null)
			{
				Debug.Log("python script read error");
				return;
			}
			PythonInstance pythonInstance = new PythonInstance();
			if (!pythonInstance.LoadWithExecute(text))
			{
				Debug.Log("python script 01 compile error");
				return;
			}
			PythonInstance pythonInstance2 = new PythonInstance();
			if (!pythonInstance2.LoadWithExecute(text2))
			{
				Debug.Log("python script 02 compile error");
				return;
			}
			// Each script runs in its own PythonInstance, and their actions are called
			// alternately, twice each.
			pythonInstance.CallAction("test01");
			pythonInstance2.CallAction("test02");
			pythonInstance.CallAction("test01");
			pythonInstance2.CallAction("test02");
		}

		private void TestF4()
		{
			Debug.Log("Test Load");
			// Load and save both pass 1 to ModuleDalraDor2.
			this.GetDalraDor2().LoadData(1);
		}

		private void TestF5()
		{
			Debug.Log("Test Save");
			this.GetDalraDor2().SaveData(1);
		}

		/// <summary>
		/// Builds the same GraphicStatus payload that DevelopClient sends for RequestGraphicInfo
		/// and feeds it straight back into SyncGraphicStatus.
		/// </summary>
		private void DebugTest()
		{
			GraphicManager graphicManager = KeyManager<GraphicManager, CsGraphic>.Instance;
			global::DalraDor.File.SaveBuffer saveBuffer = new global::DalraDor.File.SaveBuffer();
			saveBuffer.OnSaveDataProcess(graphicManager, false);
			PipedData data = new PipedData("GraphicStatus");
			data.FromSaveBuffer(saveBuffer);
			this.SyncGraphicStatus(data);
		}

		public void SyncGraphicStatus(PipedData data)
		{
			// The public entry syncs only the Pl1 target type.
			this.SyncGraphicStatus(data, TargetGraphicType.Pl1);
		}

		private void SyncGraphicStatus(PipedData data, TargetGraphicType type)
		{
			int index = 0;
			// Entries are named "<type name> <index>" counting up from 0, and the loop stops at
			// the first missing index; with entries for 0 and 1 it syncs both and stops when 2 is
			// absent, so a gap hides any later entries.
			for (;;)
			{
				string name = string.Format("{0} {1}", type.GetTypeName(), index);
				byte[] bytes = data[name];
				if (bytes == null)
				{
					break;
				}
				this.SyncGraphicStatus(type, index, bytes);
				index++;
			}
		}

		private void SyncGraphicStatus(TargetGraphicType type, int index, byte[] bytes)
		{
			global::DalraDor.File.SaveBuffer saveBuffer = global::DalraDor.File.SaveBuffer.FromByteArray(bytes);
			// The outer buffer is unpacked by the keys status and filename, and only status is
			// read afterwards.
			saveBuffer.AddPackKeys(new string[]
			{
				"status",
				"filename"
			});
			saveBuffer.Unpack();
			global::DalraDor.File.SaveBuffer statusBuffer = global::DalraDor.File.SaveBuffer.FromByteArray(saveBuffer["status"]);
			CommonVisualStatusSet commonVisualStatusSet = new CommonVisualStatusSet();
			statusBuffer.OnLoadDataProcess(commonVisualStatusSet);
		}

		/// <summary>
		/// Null when DalraDor has no SceneSelectObject; each use checks for null.
		/// </summary>
		private SceneSelectView sceneSelectView;

		private VisualStatusView visualStatusView;

		private VramView vramView;

		/// <summary>
		/// Null unless a pipe name was configured on a Windows platform.
		/// </summary>
		private DevelopClient developClient;

		private LayerInput layerInput;

		private global::DalraDor.Module.ModuleDalraDor2 cs2;

		/// <summary>
		/// Set by TestPython2 before the script is compiled.
		/// </summary>
		private PythonInstance python;
	}
}

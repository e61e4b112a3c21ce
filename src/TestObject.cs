/*
 * Debug component whose Start plays the "op" video on a new video plane under the default 2D layer
 * set's root layer. Its other private helpers try script loading, shader lookup, file-manager
 * setup and atlas-texture loading, and report through Output to the Unity log.
 */
using UnityEngine;
using Effekseer;
using DalraDor.File;
using DalraDor.Script;

namespace DalraDor
{
	public class TestObject : MonoBehaviour
	{
		private DalraDor system;

		private void Awake()
		{
			// Cached in Awake, so it is set before Start runs.
			system = SingletonMonoBehaviour<DalraDor>.Instance;
		}

		private void Start()
		{
			DebugTest();
		}

		private void Update()
		{
		}

		// デバッグ用
		private void DebugTest()
		{
			TestVideo();
		}

		//-----------------------------------------------------
		// 関数名	：Output
		// 引　数	：string str	出力する文字列
		// 戻り値	：なし
		// 説　明	：デバッグログに出力を行う
		//=====================================================
		private void Output(string str)
		{
			Debug.Log(str);
		}

		private void TestVideo()
		{
			CsVideoPlane Plane = new CsVideoPlane();

			PlaneManager planeManager = PlaneManager.Instance;
			LayerSetManager layerManager = LayerSetManager.Instance;

			Plane.SetParentLayer(layerManager.DefaultVisual2DLayerSet.RootLayer);
			Plane.ReadVideo("op");
			Plane.PlayVideo(1);
		}

		private void IncludeTest()
		{
			Output("Include Test");
			string file = "test";
			var scriptModel = ScriptModelManager.Instance["DalraDorScene"];
			// A null result from Load means failure; each error is then logged on its own line in
			// one message.
			if (scriptModel.Load(file, true) == null)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (string str in scriptModel.Errors)
				{
					sb.Append(str + "\n");
				}
				Output(sb.ToString());
			}
			else
			{
				Output("Script load success : " + file);
			}

			Output("Set ScriptWindow");
		}

		private void TestCommandOld()
		{
		}

		private void TestCommand()
		{
		}

		private void TestScript()
		{
			// 実験
			FileManager fm = FileManager.Instance;
		}

		private void ShaderTest()
		{
			Shader shader = Shader.Find("Unlit/Transparent");
			Material mat = new Material(shader);
		}

		private void InitFileManager()
		{
			Output("FileManager Initialize");
            FileManager.Instance.ReadInfoTable("config/folder.json");
		}

		//-----------------------------------------------------
		// 関数名	：AtxSpriteTest
		// 引　数	：なし
		// 戻り値	：なし
		// 説　明	：atxファイルを簡易的に読み込む
		//=====================================================
		private void AtxSpriteTest()
		{
			Output("AtxSprite load test");
			// The file string is handed to ReadFile unchanged.
			string file = "ba1,1,1,1,1,1";
			CsGraphicAtrasTexture atx = new CsGraphicAtrasTexture();
			if (!atx.ReadFile(file))
			{
				Output("Load error : " + file);
				return;
			}
			// On success, the atlas's game object is placed under this object's transform.
			atx.AtxImageGameObject.transform.SetParent(transform);
			Output("Load OK!");
		}

		private void MotionMethodTest()
		{
		}
	}
}

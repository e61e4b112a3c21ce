using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalraDor.Controller;
using DalraDor.Module.DalraDor2;
using DalraDor.Value;
using UnityEngine;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// The visual core as the running engine drives it: graphics by script key, layer input.
	/// </summary>
	public class VisualTests
	{
		private static void Png(string path, int width, int height)
		{
			System.IO.File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
		}

		/// <summary>
		/// The two-part image "chara" with attribute 7 at (48, 20), 4 by 2, colour 255.
		/// </summary>
		private static void WriteChara()
		{
			string image = Path.Combine(Engine.GameFolder, "DalraDor", "image");
			System.IO.File.WriteAllText(Path.Combine(image, "chara.atx"), @"{""width"":64,""height"":32,""textures"":[""chara_body.png"",""chara_face.png""],
				""blocks"":[
				{""id"":0,""part"":0,""variant"":0,""tex"":0,""sx"":0,""sy"":0,""w"":32,""h"":32,""ox"":0,""oy"":0},
				{""id"":1,""part"":0,""variant"":1,""tex"":0,""sx"":32,""sy"":0,""w"":32,""h"":32,""ox"":0,""oy"":0},
				{""id"":2,""part"":1,""variant"":0,""tex"":1,""sx"":0,""sy"":0,""w"":16,""h"":8,""ox"":40,""oy"":4},
				{""id"":3,""part"":1,""variant"":1,""tex"":1,""sx"":0,""sy"":8,""w"":16,""h"":8,""ox"":40,""oy"":4}],
				""attributes"":[{""id"":7,""x"":48,""y"":20,""width"":4,""height"":2,""color"":255}]}");
			Png(Path.Combine(image, "chara_body.png"), 64, 32);
			Png(Path.Combine(image, "chara_face.png"), 16, 16);
		}

		/// <summary>
		/// A two-part image loaded into "cg 2" as a scene line does: the dif draws body variant 1
		/// and face variant 0, and the attribute rectangle is read back by id; the layers of the
		/// graphic and plane types, whose numbers repeat, are all in their dictionary.
		/// </summary>
		[Fact]
		public void GraphicControllerLoadsATwoPartDifWithItsBlocksAndAttributes()
		{
			Engine.Start();
			WriteChara();
			GraphicController graphic = GraphicController.Instance;

			graphic.CommandLoad("cg 2", "chara,1,0");
			var loaded = (CsGraphicAtrasTexture)GraphicManager.Instance["cg 2"];
			Assert.Equal(new Rect(0, 0, 56, 32), loaded.GetBoundingBox());
			graphic.CommandAttr("cg 2", 7, out int x, out int y, out int width, out int height, out int color);
			Assert.Equal((48, 20, 4, 2, 255), (x, y, width, height, color));
			graphic.CommandAttr("cg 2", 8, out x, out y, out width, out height, out color);
			Assert.Equal((0, 0, 0, 0, 0), (x, y, width, height, color));
			var types = new[] { LayerType.Graphic, LayerType.Plane };
			Assert.Equal(CsLayerId.GetLayerList(types).Count, CsLayerId.GetLayerDictionary(types).Count);

			graphic.CommandRemove("cg 2");
			Engine.Frames(1);
		}

		/// <summary>
		/// A picture given a custom material draws each of its two textures with its own copy of it.
		/// </summary>
		[Fact]
		public void APictureWithACustomMaterialDrawsEachTextureWithItsOwnCopy()
		{
			Engine.Start();
			WriteChara();
			var picture = new CsGraphicAtrasTexture();
			picture.SetCustomMaterial("AtxImageMaterialPoint");
			Assert.True(picture.ReadFile("chara,1,0"));
			Material[] materials = Mesh(picture.GraphicImageGameObject).GetComponent<MeshRenderer>().materials;
			Assert.Equal(new[] { "chara_body.png", "chara_face.png" }, materials.Select(material => material.mainTexture.name));
			picture.Dispose();
			Engine.Frames(1);
		}

		/// <summary>
		/// Scene gfxscene: attr and attpos write into the variables #600 and #610 name, the colour
		/// box is red at half alpha, a picture never displayed is hidden, a blurred picture's blur
		/// goes when it is removed, and a script's graphic takes its colour, blend and off().
		/// </summary>
		[Fact]
		public void PicturesTakeTheirAttributesColourDisplayAndBlurFromSceneLinesAndScripts()
		{
			PythonTests.CopyData();
			WriteChara();
			TaskCs2Scene task = null;
			string log = Engine.Log(() => task = SaveLoadTests.StartScene("gfxscene"));
			Variable<int> ints = VariableData.Instance.Data.IntVariable;
			Assert.Equal((48, 20, 4, 2, 255, 148, 70), (ints[600], ints[601], ints[602], ints[603], ints[604], ints[610], ints[611]));
			Assert.Equal(new Color(1f, 0f, 0f, 128 / 255f), Mesh(GraphicManager.Instance["cg 3"].GraphicImageGameObject).GetComponent<MeshRenderer>().material.color);
			Assert.False(GraphicManager.Instance["cg 4"].GraphicImageGameObject.activeSelf);
			string[] ids = log.Substring(log.IndexOf("pygfx: ") + 7).Split(' ', '\n');
			GameObject shown = Mesh(Mesh(PythonTests.Find("GraphicBase : PyGraphic[" + ids[0] + "]")));
			Assert.Equal(new Color(1f, 0f, 0f, 128 / 255f), shown.GetComponent<MeshRenderer>().material.color);
			Assert.True(shown.activeSelf);
			Assert.False(Mesh(Mesh(PythonTests.Find("GraphicBase : PyGraphic[" + ids[1] + "]"))).activeSelf);

			Assert.NotNull(PythonTests.Find("BlurRenderer0"));
			SaveLoadTests.NextPage();
			Assert.Null(PythonTests.Find("BlurRenderer0"));
			SaveLoadTests.EndScene(task);
		}

		/// <summary>
		/// "cg 5 blur 300" on a picture that "cg 5 targetlayer2d" left with no linked plane: the
		/// blur has nothing to draw on, makes no renderers, and the scene goes on with no error.
		/// </summary>
		[Fact]
		public void ABlurOnAPictureWithNoLinkedPlaneMakesNothingAndRaisesNoError()
		{
			TaskCs2Scene task = null;
			string log = Engine.Log(() =>
			{
				task = EffectsTests.StartScene("gfxblurnoplane", "cg 5 load ch01\ncg 5 targetlayer2d\ncg 5 blur 300\n【葵】一。\n");
				Engine.Frames(10);
			});
			Assert.DoesNotContain("Exception", log);
			Assert.Null(PythonTests.Find("BlurRenderer0"));
			SaveLoadTests.EndScene(task);
		}

		private static GameObject Mesh(GameObject parent)
		{
			return parent.transform.GetChild(0).gameObject;
		}

		/// <summary>
		/// A click goes to the first layer in input order (system layers before user-interface
		/// ones, then by priority) whose area holds it; outside that area the next layer gets it.
		/// </summary>
		[Fact]
		public void AClickReachesTheFirstLayerInputWhoseAreaHoldsIt()
		{
			Engine.Start();
			var panel = new LayerInput(InputLayerType.System, 20, new Rect(0, 0, 200, 200));
			var scene = new LayerInput(InputLayerType.UserInterface, 1);
			try
			{
				// Game coordinates have y down: Unity's (100, 620) is (100, 99) in the game.
				Input.mousePosition = new Vector3(100, 620, 0);
				Input.SetKey(KeyCode.Mouse0, true);
				Engine.Frames(1);
				Assert.True(panel.Touch.Down());
				Assert.Equal(InputState.None, scene.Touch);
				Input.SetKey(KeyCode.Mouse0, false);
				Engine.Frames(1);

				Input.mousePosition = new Vector3(600, 300, 0);
				Input.SetKey(KeyCode.Mouse0, true);
				Engine.Frames(1);
				Assert.Equal(InputState.None, panel.Touch);
				Assert.True(scene.Touch.Down());
			}
			finally
			{
				Input.SetKey(KeyCode.Mouse0, false);
				SingletonClass<LayerInputManager>.Instance.RemoveLayer(panel);
				SingletonClass<LayerInputManager>.Instance.RemoveLayer(scene);
				Engine.Frames(1);
			}
		}
	}
}

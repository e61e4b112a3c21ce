using System.Collections.Generic;
using DalraDor.Config;
using DalraDor.Module;
using DalraDor.Module.FeScript;
using TMPro;
using UnityEngine;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// Novel text: the layout of a NovelLayer (CS2 escapes, font size 24), and the message
	/// window's text as Cs2MessageWindow drives the window script fes/meswnd.
	/// </summary>
	public class TextTests
	{
		/// <summary>
		/// The shown characters under the object of that name: text, position and font size.
		/// </summary>
		private static Dictionary<string, (Vector3, float)> Shown(string parent)
		{
			var shown = new Dictionary<string, (Vector3, float)>();
			foreach (TextMeshPro text in Object.FindObjectsOfType<TextMeshPro>())
			{
				if (text.transform.parent != null && text.transform.parent.gameObject.name == parent)
				{
					shown[text.text] = (text.transform.localPosition, text.fontSize);
				}
			}
			return shown;
		}

		/// <summary>
		/// Lays the texts out one after another in a 240 × 200 area at the origin and shows them
		/// all. A character stands at (x, -y) for its top-left corner (x, y) in the area.
		/// </summary>
		private static Dictionary<string, (Vector3, float)> Layout(params string[] texts)
		{
			Engine.Start();
			var layer = new NovelLayer();
			layer.BaseGameObject.name = "layout";
			try
			{
				layer.SetTextArea(Vector2.zero, new Vector2(240, 200));
				layer.SetText(texts);
				layer.FlushText();
				return Shown("layout");
			}
			finally
			{
				layer.Dispose();
				Engine.Frames(1);
			}
		}

		/// <summary>
		/// Nine full-width characters take 216 of the 240 and "a" and "b" 12 each, so "c" wraps to
		/// the next line, 24 + 12 lower. A text that ends without \@ feeds the line, \@ keeps the
		/// next text in it, \n feeds it.
		/// </summary>
		[Fact]
		public void ALineWrapsAtTheAreaWidthAndTheEscapesFeedOrKeepTheLine()
		{
			var shown = Layout("あいうえおかきくけabc", "こ\\@", "さ\\nし", "す");

			Assert.Equal((new Vector3(228, 0, 0), 24f), shown["b"]);
			Assert.Equal((new Vector3(0, -36, 0), 24f), shown["c"]);
			Assert.Equal((new Vector3(0, -72, 0), 24f), shown["こ"]);
			Assert.Equal((new Vector3(24, -72, 0), 24f), shown["さ"]);
			Assert.Equal((new Vector3(0, -108, 0), 24f), shown["し"]);
			Assert.Equal((new Vector3(0, -144, 0), 24f), shown["す"]);
		}

		/// <summary>
		/// [base|rubi]: the rubi, at half the size, is centred over its 48-wide base and stands on
		/// top of it.
		/// </summary>
		[Fact]
		public void RubiStandsCentredOverItsBaseAtHalfItsSize()
		{
			var shown = Layout("あ[漢字|かんじ]い");

			Assert.Equal((new Vector3(24, 0, 0), 24f), shown["漢"]);
			Assert.Equal((new Vector3(48, 0, 0), 24f), shown["字"]);
			Assert.Equal((new Vector3(72, 0, 0), 24f), shown["い"]);
			Assert.Equal((new Vector3(30, 12, 0), 12f), shown["か"]);
			Assert.Equal((new Vector3(42, 12, 0), 12f), shown["ん"]);
			Assert.Equal((new Vector3(54, 12, 0), 12f), shown["じ"]);
		}

		/// <summary>
		/// At scroll speed 20 the window's text (size 24) shows a full-width character
		/// (1/60) / 24 × 20 × 0.5 × 24 = 1/6 s after the one before: in 30 frames the first 3 of 10
		/// have appeared. A skip shows the rest at once.
		/// </summary>
		[Fact]
		public void CharactersAppearAtTheConfiguredSpeedAndAllAtOnceOnSkip()
		{
			Engine.Start();
			TextConfig config = ConfigData.Instance.Text;
			int speed = config.MessageScrollSpeed;
			config.MessageScrollSpeed = 20;
			var window = (TaskFeScript)ModuleFeScript.FeScript.LoadScript("meswnd", null);
			FeScriptPlayer fes = window.fesPlayer;
			try
			{
				fes.Initialize(SystemData.ReferenceVram.System, 1000);
				fes.SetInitializeVariable(new int[] { 0 });
				fes.Start();
				Engine.Frames(1);
				fes.CallHandler("MES_SHOW", null, 0, new int[] { 1 });
				GlobalData.Instance.stringVariable.SetVariable(1000, "あいうえおかきくけこ");
				fes.CallHandler("MES_SETSTRING");
				fes.CallHandler("MES_DRAW", null, 0, new int[] { -1 });

				Engine.Frames(1);
				Assert.Single(Shown("mes:0"));
				Engine.Frames(29);
				Assert.Equal(3, Shown("mes:0").Count);
				fes.CallHandler("MES_SKIP");
				Assert.Equal(10, Shown("mes:0").Count);
			}
			finally
			{
				config.MessageScrollSpeed = speed;
				GlobalData.Instance.stringVariable.SetVariable(1000, "");
				window.EndTask();
				Engine.Frames(1);
			}
		}
	}
}

using System.IO;
using DalraDor.Module.DalraDor2;
using UnityEngine;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// Python scripts run from a scene line through the PythonAPI.
	/// </summary>
	public class PythonTests
	{
		/// <summary>
		/// Copies the test's data (tests/DalraDor.EngineTests/Data) into the engine's game folder.
		/// </summary>
		internal static void CopyData()
		{
			Engine.Start();
			Engine.CopyFolder(Path.Combine(System.AppContext.BaseDirectory, "Data"), Path.Combine(Engine.GameFolder, "DalraDor"));
		}

		internal static GameObject Find(string name)
		{
			foreach (Transform transform in Object.FindObjectsOfType<Transform>())
			{
				if (transform.gameObject.name == name)
				{
					return transform.gameObject;
				}
			}
			return null;
		}

		[Fact]
		public void ASceneLineRunsScriptsWhoseGraphicsAndLayersGoWithTheScene()
		{
			CopyData();
			TaskCs2Scene task = null;
			string log = Engine.Log(() => task = SaveLoadTests.StartScene("pyscene"));
			Assert.Contains("pytest: cg 1 ev01 moves to 0 0 and fades in", log);
			Assert.Contains("pylayers: 2 3", log);

			// The picture moves from -200 to 0 over a second.
			var cg = (CsGraphicAtrasTexture)GraphicManager.Instance["cg 1"];
			Assert.Equal("ev01", cg.FileName);
			Assert.InRange(cg.Status.Position.x, -200f, -1f);
			Engine.Frames(60);
			Assert.Equal(0f, cg.Status.Position.x);
			GameObject parent = Find("PyLayer[2]");
			GameObject child = Find("PyLayer[3]");
			Assert.Same(parent.transform, child.transform.parent);

			SaveLoadTests.EndScene(task);
			Assert.Null(Find("PyLayer[2]"));
			Assert.Null(Find("PyLayer[3]"));
		}
	}
}

using System.Collections.Generic;
using System.Text;
using DalraDor.File;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class VisualCoreTests
	{
		/// <summary>
		/// Reads the image through a dictionary of files instead of the data root.
		/// </summary>
		private class FileInfoFromImage : AtxFileInfo
		{
			private readonly AtxImage image;

			public FileInfoFromImage(string dif, AtxImage image) : base(dif, null)
			{
				this.image = image;
			}

			public override AtxMeshGroup NewAtxMeshGroup()
			{
				return new AtxMeshGroup();
			}

			protected override AtxImageBase ReadAtxImageFromFile(string baseName)
			{
				return baseName == "chara" ? image : null;
			}
		}

		private static byte[] Png(int width, int height)
		{
			return new Texture2D(width, height).EncodeToPNG();
		}

		/// <summary>
		/// A two-part image: part 0 (body) has variants 0 and 1 on texture 0, part 1 (face) has
		/// variants 0 and 1 on texture 1. The dif "chara,1,0" draws body 1 and face 0.
		/// </summary>
		private static AtxImage TwoPartImage()
		{
			string json = @"{""width"":64,""height"":32,""textures"":[""body.png"",""face.png""],
				""blocks"":[
				{""id"":0,""part"":0,""variant"":0,""tex"":0,""sx"":0,""sy"":0,""w"":32,""h"":32,""ox"":0,""oy"":0},
				{""id"":1,""part"":0,""variant"":1,""tex"":0,""sx"":32,""sy"":0,""w"":32,""h"":32,""ox"":0,""oy"":0},
				{""id"":2,""part"":1,""variant"":0,""tex"":1,""sx"":0,""sy"":0,""w"":16,""h"":8,""ox"":40,""oy"":4},
				{""id"":3,""part"":1,""variant"":1,""tex"":1,""sx"":0,""sy"":8,""w"":16,""h"":8,""ox"":40,""oy"":4}],
				""attributes"":[{""id"":7,""x"":48,""y"":20,""width"":4,""height"":2,""color"":255}]}";
			var files = new Dictionary<string, byte[]>
			{
				{ "chara.atx", Encoding.UTF8.GetBytes(json) },
				{ "body.png", Png(64, 32) },
				{ "face.png", Png(16, 16) },
			};
			return AtxImage.Read("chara", name => files.TryGetValue(name, out var data) ? data : null, false);
		}

		[Fact]
		public void DifDrawsTheChosenVariantOfEachPartWithItsTexturesAndAttributes()
		{
			var info = new FileInfoFromImage("chara,1,0", TwoPartImage());

			Assert.True(info.Load());

			Assert.Equal(new[] { new RectInt(0, 0, 32, 32), new RectInt(40, 4, 16, 8) }, info.RectangleList);
			Assert.Equal(new Rect(0, 0, 56, 32), info.BoundingBox);
			Assert.Equal(2, info.TextureCount);
			Assert.Equal(new[] { 0, 6, 12 }, info.StartIndex);
			Assert.Equal(new List<int> { 0, 1 }, info.TextureSets[0].TextureIndexList);
			// The face quad: top-left corner at (40, -4), bottom-right at (56, -12).
			Assert.Equal(new Vector3(40, -4, 0), info.Vertices[4]);
			Assert.Equal(new Vector3(56, -12, 0), info.Vertices[5]);
			// Body variant 1 is the right half of its texture.
			Assert.Equal(new Vector2(0.5f, 1f), info.Uvs[0]);

			var attribute = info.atxImage.GetAttributeInfoList()[0];
			Assert.Equal((7, 48, 20, 4, 2, 255), (attribute.id, attribute.x, attribute.y, attribute.width, attribute.height, attribute.color));
		}

		[Fact]
		public void DifWithAMissingImageOrNoMatchingVariantFailsToLoad()
		{
			Assert.False(new FileInfoFromImage("nothing,0", TwoPartImage()).Load());
			Assert.False(new FileInfoFromImage("chara,5,5", TwoPartImage()).Load());
		}

		[Fact]
		public void MoveAndFadeRunOverFramesInTheLayerSetAndResumeFromASave()
		{
			var layerSet = new GameObject("VisualLayerSet2D").AddComponent<Visual2DLayerSet>();
			var plane = new CsPlaneBase();
			plane.SetParentLayer(layerSet.RootLayer);

			Assert.True(plane.SetMotion("move 1000 100 200"));
			Assert.True(plane.SetMotion("fade 1000 255 0"));
			Assert.False(plane.SetMotion("nosuchmotion 1000"));

			// Half way (30 frames of 1/60 s): half the distance and about half the alpha.
			for (int i = 0; i < 30; i++)
			{
				UnityEngine.Player.RunFrame();
			}
			Assert.Equal(50f, plane.Status.Position.x, 2);
			Assert.Equal(100f, plane.Status.Position.y, 2);
			Assert.InRange(plane.Status.Color.a, 126, 129);

			// Saved half way and loaded into a new plane, which goes on to the end values.
			var saveBuffer = new SaveBuffer();
			saveBuffer.OnSaveDataProcess(plane);
			var restored = new CsPlaneBase();
			Assert.True(SaveBuffer.FromByteArray(saveBuffer.ToByteArray()).OnLoadDataProcess(restored));
			Assert.Equal(2, restored.GetMotionList().Count);
			Assert.Equal(plane.Status.Position, restored.Status.Position);
			restored.SetParentLayer(layerSet.RootLayer);
			plane.SetParentLayer(null);

			for (int i = 0; i < 40; i++)
			{
				UnityEngine.Player.RunFrame();
			}
			Assert.Equal(new Vector3(100, 200, 0), restored.Status.Position);
			Assert.Equal(0, restored.Status.Color.a);
			Assert.True(restored.IsTerminateMotion);
			Assert.Empty(restored.GetMotionList());

			Object.Destroy(layerSet.gameObject);
		}

		[Fact]
		public void TerminateSetsOneShotMotionsToTheirEndButKeepsContinuingOnes()
		{
			var plane = new CsPlaneBase();
			Assert.True(plane.SetMotion("move 1000 100 0"));
			Assert.True(plane.SetMotion("ascalessp 1000 200 200"));
			Assert.False(plane.IsTerminateOneshotMotion);
			Assert.True(plane.IsIncludeContinuation);

			plane.UpdateMotion(0.5f);
			Assert.Single(plane.GetMotionList(), m => m.IsContinuation);
			plane.UpdateMotion(0.6f);
			// The move has ended and is gone; the continuing scale stays.
			Assert.Equal(100f, plane.Status.Position.x);
			Assert.True(plane.IsTerminateOneshotMotion);
			Assert.Single(plane.GetMotionList());

			// Terminating sets the continuing scale to its end point (200 %) and clears it.
			plane.TerminateMotion();
			plane.UpdateMotion(0f);
			Assert.Equal(new Vector3(2, 2, 1), plane.Status.Scale);
			Assert.Empty(plane.GetMotionList());
		}
	}
}

using System.IO;
using System.Linq;
using System.Reflection;
using DalraDor.Controller;
using DalraDor.File;
using DalraDor.Module.DalraDor2;
using DalraDor.Particle.Cs2Particle;
using DalraDor.Script;
using UnityEngine;
using Xunit;

namespace DalraDor.EngineTests
{
	/// <summary>
	/// Screen transitions, particles and effect planes as the lines of a CS2 scene start them.
	/// </summary>
	public class EffectsTests
	{
		/// <summary>
		/// Writes a scene file into the engine's game copy and starts it as TestFes does.
		/// </summary>
		internal static TaskCs2Scene StartScene(string name, string text)
		{
			Engine.Start();
			System.IO.File.WriteAllText(Path.Combine(Engine.GameFolder, "DalraDor", "scene", name + ".cst"), "*" + name + "\n" + text);
			return SaveLoadTests.StartScene(name);
		}

		private static PlaneCaptureGameObject[] CapturePlanes()
		{
			return Object.FindObjectsOfType<PlaneCaptureGameObject>();
		}

		private static int RenderCameras()
		{
			return Object.FindObjectsOfType<Camera>().Count(camera => camera.name == "RenderCamera");
		}

		/// <summary>
		/// The pool of the one running particle system, which the emitter keeps to itself.
		/// </summary>
		private static Cs2ParticleBase.PARTICLE[] Particles()
		{
			Cs2Particle system = Assert.Single(Object.FindObjectsOfType<Cs2Particle>());
			FieldInfo pool = typeof(Cs2ParticleBase).GetField("particles", BindingFlags.NonPublic | BindingFlags.Instance);
			return (Cs2ParticleBase.PARTICLE[])pool.GetValue(system);
		}

		/// <summary>
		/// "rwipe 60 …" and "rfmos 60 …", each followed by waitfx: the wipe's capture plane and
		/// camera stay for its 60 frames while the scene waits, the mosaic's plane then fades out
		/// over 60 more, and each is released at its end.
		/// </summary>
		[Fact]
		public void ATransitionRunsItsFramesWhileTheSceneWaitsAndReleasesItsPlanes()
		{
			Engine.Start();
			int cameras = RenderCameras();
			TaskCs2Scene task = StartScene("fxwipe", "rwipe 60 45000 wipe01\nwaitfx\nrfmos 60 16 0 45000\nwaitfx\n【葵】晴れました。\n");
			try
			{
				PlaneCaptureGameObject wipe = Assert.Single(CapturePlanes());
				Assert.Equal(cameras + 1, RenderCameras());

				Engine.Frames(40);
				Assert.True(wipe == null);
				PlaneCaptureGameObject mosaic = Assert.Single(CapturePlanes());
				Assert.InRange(mosaic.GetComponent<MeshRenderer>().material.color.a, 0.5f, 0.95f);

				Engine.Frames(60);
				Assert.Empty(CapturePlanes());
				Assert.Equal(cameras, RenderCameras());
			}
			finally
			{
				SaveLoadTests.EndScene(task);
			}
		}

		/// <summary>
		/// "particle 0 rain particle 8 40000 -1 6 90 0 40" (speed 6, direction 90, spread 0, life
		/// 40): the eight drops are emitted one after another, each falls at least 6 pixels a frame
		/// without drifting sideways, dies at 40 frames and is emitted again; "particle 0 stop"
		/// removes the system.
		/// </summary>
		[Fact]
		public void ParticlesOfASceneLineAreEmittedFallAndDieAtTheirLife()
		{
			TaskCs2Scene task = StartScene("fxparticle", "particle 0 rain particle 8 40000 -1 6 90 0 40\n【葵】雨です。\nparticle 0 stop\n【葵】止みました。\n");
			try
			{
				Cs2ParticleBase.PARTICLE[] pool = Particles();
				Assert.Equal(8, pool.Length);
				Assert.InRange(pool.Count(particle => particle.alive), 1, 7);
				Cs2ParticleBase.PARTICLE drop = pool.OrderByDescending(particle => particle.age).First();
				// One is emitted every 40 / 8 frames: the eighth when the first is 35 frames old.
				Engine.Frames(35 - (int)drop.age);
				Assert.All(pool, particle => Assert.True(particle.alive));

				Vector3 position = drop.pos;
				Engine.Frames(1);
				Assert.Equal(36f, drop.age);
				Assert.InRange(drop.pos.x - position.x, -0.1f, 0.1f);
				Assert.True(drop.pos.y >= position.y + 6, drop.pos.y + " after " + position.y);

				Engine.Frames(4);
				Assert.False(drop.alive);
				Engine.Frames(1);
				Assert.True(drop.alive);
				Assert.Equal(1f, drop.age);

				SaveLoadTests.NextPage();
				Assert.Empty(Object.FindObjectsOfType<Cs2Particle>());
			}
			finally
			{
				SaveLoadTests.EndScene(task);
			}
		}

		/// <summary>
		/// "epl 0 load efk/effect01.efk 1 0" plays a looping effect on an effect plane, "epl 0
		/// clear" stops it, and the step data taken as that page began brings it back playing;
		/// the end of the scene removes the plane.
		/// </summary>
		[Fact]
		public void AnEffectPlanePlaysStopsAndIsRestoredFromTheStepData()
		{
			TaskCs2Scene task = StartScene("fxepl", "epl 0 load efk/effect01.efk 1 0\n【葵】光っています。\nepl 0 clear\n【葵】消えました。\n");
			try
			{
				var plane = Assert.IsType<CsEfkPlane>(EplPlaneController.Instance.GetPlaneFromKey("epl 0"));
				Assert.True(plane.PlaneEfkGameObject.IsPlay());

				SaveLoadTests.NextPage();
				Assert.Same(plane, EplPlaneController.Instance.GetPlaneFromKey("epl 0"));
				Assert.False(plane.PlaneEfkGameObject.IsPlay());

				byte[] step = ((ScriptModelCs2Scene)task.ScriptModel).StepSaveData;
				Assert.True(SaveLoadManager.Instance.Load(SaveLoadManager.strSaveTypeStep, step));
				plane = Assert.IsType<CsEfkPlane>(EplPlaneController.Instance.GetPlaneFromKey("epl 0"));
				Engine.Frames(1);
				Assert.True(plane.PlaneEfkGameObject.IsPlay());
			}
			finally
			{
				SaveLoadTests.EndScene(task);
			}
			Assert.Null(EplPlaneController.Instance.GetPlaneFromKey("epl 0"));
			Assert.Empty(Object.FindObjectsOfType<PlaneEfkGameObject>());
		}

		/// <summary>
		/// "epl 0 load", "epl 0 remove", then "epl 0 load" again: the second load makes a new
		/// plane under the key, with no plane before it, and plays the effect.
		/// </summary>
		[Fact]
		public void AnEffectLoadedAgainAfterItsPlaneWasRemovedPlaysOnANewPlane()
		{
			TaskCs2Scene task = StartScene("fxeplagain", "epl 0 load efk/effect01.efk 1 0\nepl 0 remove\nepl 0 load efk/effect01.efk 1 0\n【葵】また光っています。\n");
			var plane = Assert.IsType<CsEfkPlane>(EplPlaneController.Instance.GetPlaneFromKey("epl 0"));
			Assert.True(plane.PlaneEfkGameObject.IsPlay());
			Assert.Single(Object.FindObjectsOfType<PlaneEfkGameObject>());
			SaveLoadTests.EndScene(task);
		}
	}
}

/*
 * Runs screen-transition and particle effects alongside the scene flow. The manager owns one
 * rendering slot, shared by the four capture-based effects, and eight particle slots. CreateMotion
 * fills an empty slot and returns the new motion; the caller then calls that class's Start.
 * Update, called each frame, advances every motion and disposes any whose Update returns false.
 * Capture effects capture the screen at a priority into a texture and animate a plane showing it.
 * Particle motions drive a particle system that follows a plane.
 */
using UnityEngine;
using DalraDor;
using DalraDor.File;
using DalraDor.Controller;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// Shared state for all motions: execMotion marks a running animation, and isDestroy marks one
	/// ended by completing or being terminated. The base Update returns false, so a bare instance
	/// is disposed on the manager's next Update.
	/// </summary>
	public class GlobalMotionBase
	{
		protected bool execMotion;
		protected GlobalMotionManager motionManager;

		public bool isDestroy{get; protected set;}
		public GlobalMotionBase(GlobalMotionManager manager)
		{
			motionManager = manager;
			execMotion = false;
			isDestroy = false;
		}

		public virtual bool Update(float deltaTime)
		{
			return false;
		}

		public virtual void Dispose()
		{
		}

		public virtual bool IsExecMotion()
		{
			return execMotion;
		}

		public virtual void TerminateMotion()
		{
			execMotion = false;
			isDestroy = true;
		}

		public virtual void Active(bool active)
		{
		}
	}

	public class GlobalMotionManager
	{
		public enum MotionType
		{
			RDRAW,
			RWIPE,
			RFMOS,
			RWMOS,
			PARTICLE,
		};
		
		/// <summary>
		/// Single slot shared by RDRAW, RWIPE, RFMOS and RWMOS, so only one of these effects can
		/// exist at a time.
		/// </summary>
		private GlobalMotionBase motRendering = null;
		/// <summary>
		/// Particle slots, addressed by index 0 to 7.
		/// </summary>
		private GlobalMotionBase[] motParticle = new GlobalMotionBase[8];
		public Cs2Data cs2Data {get; private set;}


		public GlobalMotionManager(Cs2Data data)
		{
			cs2Data = data;
		}

		/// <summary>
		/// Returns null when the target slot is already taken or when a particle index is 8 or
		/// more; a negative index throws. The motion is stored in its slot at once but only runs
		/// after its Start. If Start is never called, its Update returns false and the next manager
		/// Update disposes it.
		/// </summary>
		public GlobalMotionBase CreateMotion(MotionType type, int index = 0)
		{
			GlobalMotionBase mot = null;
			switch(type)
			{
				case MotionType.RDRAW:
					{
						if(motRendering == null)
						{
							mot = new GlobalMotionRdraw(this);
							motRendering = mot;
						}
					}
					break;
				case MotionType.RWIPE:
					{
						if(motRendering == null)
						{
							mot = new GlobalMotionRwipe(this);
							motRendering = mot;
						}
					}
					break;
				case MotionType.RFMOS:
					{
						if(motRendering == null)
						{
							mot = new GlobalMotionFMosaic(this);
							motRendering = mot;
						}
					}
					break;
				case MotionType.RWMOS:
					{
						if(motRendering == null)
						{
							mot = new GlobalMotionWMosaic(this);
							motRendering = mot;
						}
					}
					break;
				case MotionType.PARTICLE:
					{
						if(index < motParticle.Length)
						{
							if(motParticle[index] == null)
							{
								mot = new GlobalMotionParticle(this);
								motParticle[index] = mot;
							}
						}
					}
					break;
			}

			return mot;
		}


		/// <summary>
		/// Motions that finished, were terminated or never started return false here. They are
		/// disposed and their slot freed in this same call, so CreateMotion can refill it right
		/// away.
		/// </summary>
		public void Update(float deltatime)
		{
			if(motRendering != null)
			{
				if(motRendering.Update(deltatime) == false)
				{
					motRendering.Dispose();
					motRendering = null;
				}
			}

			for(int i = 0; i < motParticle.Length; ++i)
			{
				if(motParticle[i] != null)
				{
					if(motParticle[i].Update(deltatime) == false)
					{
						motParticle[i].Dispose();
						motParticle[i] = null;
					}
				}
			}
		}

		/// <summary>
		/// Only the rendering slot is checked; particles are reported separately by isExecParticle.
		/// </summary>
		public bool isExecOneshot()
		{
			bool ret = false;
			if(motRendering != null)
			{
				ret |= motRendering.IsExecMotion();
			}
			return ret;
		}

		public bool isExecParticle()
		{
			for(int i = 0; i < motParticle.Length; ++i)
			{
				if(motParticle[i] != null)
				{
					if(motParticle[i].IsExecMotion() == true)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// This only flags the rendering motion to stop. It stays in its slot until the next Update
		/// sees false and disposes it.
		/// </summary>
		public void TerminateOneshot()
		{
			if(motRendering != null)
			{
				motRendering.TerminateMotion();
			}
		}

		/// <summary>
		/// Unlike TerminateOneshot, the particle is disposed and its slot cleared at once.
		/// </summary>
		public void TerminateParticle(int index)
		{
			if(index < motParticle.Length)
			{
				if(motParticle[index] != null)
				{
					motParticle[index].TerminateMotion();
					motParticle[index].Dispose();
					motParticle[index] = null;
				}
			}
		}

		public void TerminateParticle()
		{
			for(int i = 0; i < motParticle.Length; ++i)
			{
				if(motParticle[i] != null)
				{
					motParticle[i].TerminateMotion();
					motParticle[i].Dispose();
					motParticle[i] = null;
				}
			}
		}

		public void Active(bool enable)
		{
			for(int i = 0; i < motParticle.Length; ++i)
			{
				if(motParticle[i] != null)
				{
					motParticle[i].Active(enable);
				}
			}
		}

		public void Terminate()
		{
			TerminateOneshot();
			TerminateParticle();
		}

		public void Dispose()
		{
			Terminate();
		}

		/// <summary>
		/// All four rendering types return the same slot, so the result may be a different effect
		/// class from the type requested.
		/// </summary>
		public GlobalMotionBase GetMotion(MotionType type, int index = 0)
		{
			GlobalMotionBase ret = null;
			switch(type)
			{
				case MotionType.RDRAW:
					ret = motRendering;
					break;
				case MotionType.RWIPE:
					ret = motRendering;
					break;
				case MotionType.RFMOS:
					ret = motRendering;
					break;
				case MotionType.RWMOS:
					ret = motRendering;
					break;
				case MotionType.PARTICLE:
					if(index < motParticle.Length)
					{
						ret = motParticle[index];
					}
					break;
			}

			return ret;
		}
	};

	/// <summary>
	/// Fades a captured screen image out while a mosaic or blur effect grows from size 1 to the
	/// given size.
	/// </summary>
	public class GlobalMotionFMosaic : GlobalMotionBase
	{
		private CsGraphicCaptureTexture captureTexture;
		private CsCapturePlane capturePlane;
		private float fadeFrame;
		private float fadeTime;
		private float passTime;
		private float blurSize;
		private CsCapturePlane.RenderMode renderMode;

		public GlobalMotionFMosaic(GlobalMotionManager manager)
		: base(manager)
		{
			SetFrame(30.0f);
		}

		~GlobalMotionFMosaic()
		{
		}

		public override void Dispose()
		{
			if(captureTexture != null)
			{
				captureTexture.Dispose();
			}

			if(capturePlane != null)
			{
				capturePlane.Dispose();
			}

			base.Dispose();
		}

		/// <summary>
		/// mode 0 selects mosaic and any other value selects blur. near is turned into a Z value
		/// through the data's PlanePriorityToZ before the capture.
		/// </summary>
		public void Start(float frame, float size, int mode, float near)
		{
			SetFrame(frame);

			// float priority
			float priority = motionManager.cs2Data.PlanePriorityToZ(near);

			captureTexture = new CsGraphicCaptureTexture();
			captureTexture.Capture(priority);
			capturePlane = new CsCapturePlane();

			if(mode == 0)
			{
				renderMode = CsCapturePlane.RenderMode.RfmosMosaic;
			}
			else
			{
				renderMode = CsCapturePlane.RenderMode.RfmosBlur;
			}

			capturePlane.SetTexture(renderMode, captureTexture, null);

			float size2 = 1.0f;

			if(renderMode == CsCapturePlane.RenderMode.RfmosMosaic)
			{
				// With size2 fixed at 1, this gives the full screen width, the same value Update
				// computes at passTime 0.
				size2 = SystemData.Instance.ScreenResolution.x / Mathf.Round(size2);
			}
			
			capturePlane.SetBlurLevel(size2);
			capturePlane.SetAlpha(1.0f);

			//レイヤーに追加
			capturePlane.SetParentLayer(LayerSetManager.Instance.DefaultVisual2DLayerSet.RootLayer);

			blurSize = size;

			execMotion = true;
		}

		private void SetFrame(float frame)
		{
			fadeFrame = frame;
			// For example, 30 frames gives a fadeTime of 0.5 seconds.
			fadeTime = frame/ 60.0f;		//60フレーム＝１秒
		}

		public override bool Update(float deltaTime)
		{
			if(execMotion)
			{
				passTime += deltaTime;
				// Clamping passTime makes the last frame draw the end state exactly, with alpha 0
				// and size blurSize, before Update returns false.
				if(passTime >= fadeTime)
				{
					passTime = fadeTime;
					execMotion = false;
					isDestroy = true;
				}

				float alpha = Mathf.Lerp(1f, 0.0f, passTime/fadeTime);
				capturePlane.SetAlpha(alpha);

				float size = Mathf.Lerp(1, blurSize, passTime/fadeTime);

				if(renderMode == CsCapturePlane.RenderMode.RfmosMosaic)
				{
					// In mosaic mode the level is the screen width divided by the rounded size.
					// For example, width 1920 and size 4.4 give 1920 / 4 = 480.
					size = SystemData.Instance.ScreenResolution.x / Mathf.Round(size);
				}

				capturePlane.SetBlurLevel(size);

				if(renderMode == CsCapturePlane.RenderMode.RfmosMosaic)
				{
					// Mosaic also zooms the plane slightly, from scale 1.0 to 1.05 over the fade.
					float scale = Mathf.Lerp(1.0f, 1.05f, passTime/fadeTime);
					capturePlane.Status.Scale = new Vector3(scale, scale, 1);
				}
			}

			return execMotion;
		}

		public override bool IsExecMotion()
		{
			return execMotion;
		}

		public override void TerminateMotion()
		{
			execMotion = false;
			isDestroy = true;
		}
	}

	/// <summary>
	/// Fades a captured screen image from opaque to transparent over the given frame count.
	/// </summary>
	public class GlobalMotionRdraw : GlobalMotionBase
	{
		private CsGraphicCaptureTexture captureTexture;
		private CsCapturePlane capturePlane;
		private float fadeFrame;
		private float fadeTime;
		private float passTime;

		public GlobalMotionRdraw(GlobalMotionManager manager)
		: base(manager)
		{
			SetFrame(30.0f);
		}

		~GlobalMotionRdraw()
		{
		}

		public override void Dispose()
		{
			if(captureTexture != null)
			{
				captureTexture.Dispose();
			}

			if(capturePlane != null)
			{
				capturePlane.Dispose();
			}

			base.Dispose();
		}

		/// <summary>
		/// frame follows SetFrame's 60-per-second rule. near is converted by PlanePriorityToZ
		/// before capturing.
		/// </summary>
		public void Start(float frame, float near)
		{
			SetFrame(frame);

			// float priority
			float priority = motionManager.cs2Data.PlanePriorityToZ(near);

			captureTexture = new CsGraphicCaptureTexture();
			captureTexture.Capture(priority);
			capturePlane = new CsCapturePlane();

			capturePlane.SetTexture(CsCapturePlane.RenderMode.Rdraw, captureTexture, null);
			capturePlane.SetParentLayer(LayerSetManager.Instance.DefaultVisual2DLayerSet.RootLayer);

			execMotion = true;
		}

		private void SetFrame(float frame)
		{
			fadeFrame = frame;
			fadeTime = frame/ 60.0f;		//60フレーム＝１秒
		}

		public override bool Update(float deltaTime)
		{
			if(execMotion)
			{
				passTime += deltaTime;
				if(passTime >= fadeTime)
				{
					passTime = fadeTime;
					execMotion = false;
					isDestroy = true;
				}

				float alpha = Mathf.Lerp(1f, 0.0f, passTime/fadeTime);
				capturePlane.SetAlpha(alpha);

			}

			return execMotion;
		}

		public override bool IsExecMotion()
		{
			return execMotion;
		}

		public override void TerminateMotion()
		{
			execMotion = false;
			isDestroy = true;
		}
	}

	/// <summary>
	/// Wipe transition: a mask texture loaded from the WIPE group drives a level that rises from 0
	/// to 2 over the fade.
	/// </summary>
	public class GlobalMotionRwipe : GlobalMotionBase
	{
		private CsGraphicCaptureTexture captureTexture;
		private CsCapturePlane capturePlane;
		private float fadeFrame;
		private float fadeTime;
		private float passTime;

		public GlobalMotionRwipe(GlobalMotionManager manager)
		: base(manager)
		{
			SetFrame(30.0f);
		}

		~GlobalMotionRwipe()
		{
		}

		public override void Dispose()
		{
			if(captureTexture != null)
			{
				captureTexture.Dispose();
			}

			if(capturePlane != null)
			{
				capturePlane.Dispose();
			}

			base.Dispose();
		}

		public void Start(float frame, float near, string maskname)
		{
			SetFrame(frame);

			// float priority
			float priority = motionManager.cs2Data.PlanePriorityToZ(near);

			captureTexture = new CsGraphicCaptureTexture();
			captureTexture.Capture(priority);
			capturePlane = new CsCapturePlane();

			Texture2D maskTexture = LoadMask(maskname);
			capturePlane.SetTexture(CsCapturePlane.RenderMode.Rwipe, captureTexture, maskTexture);
			// The level starts at 0 so the first drawn frame matches Update's value at passTime 0.
			capturePlane.SetLevel(0.0f);
			capturePlane.SetParentLayer(LayerSetManager.Instance.DefaultVisual2DLayerSet.RootLayer);


			execMotion = true;
		}

		private void SetFrame(float frame)
		{
			fadeFrame = frame;
			fadeTime = frame/ 60.0f;		//60フレーム＝１秒
		}

		public override bool Update(float deltaTime)
		{
			if(execMotion)
			{
				passTime += deltaTime;
				if(passTime >= fadeTime)
				{
					passTime = fadeTime;
					execMotion = false;
					isDestroy = true;
				}

				// Level reaches exactly 2.0 on the final frame because passTime is clamped above.
				float level = Mathf.Lerp(0f, 2.0f, passTime/fadeTime);
				capturePlane.SetLevel(level);
			}

			return execMotion;
		}

		public override bool IsExecMotion()
		{
			return execMotion;
		}

		public override void TerminateMotion()
		{
			execMotion = false;
			isDestroy = true;
		}

		private Texture2D LoadMask(string name)
		{
			return FileManager.Instance.ReadTexture2D("WIPE", name, true);
		}
	}

	/// <summary>
	/// Two-phase effect. The first half grows mosaic or blur from 1 to blurSize on the captured
	/// image. It then recaptures the screen and shrinks the effect back to 1 on the new capture.
	/// </summary>
	public class GlobalMotionWMosaic : GlobalMotionBase
	{
		private CsGraphicCaptureTexture captureTexture;
		private CsCapturePlane capturePlane;
		private float fadeFrame;
		private float fadeTime;
		private float passTime;
		private float blurSize;
		private CsCapturePlane.RenderMode renderMode;

		/// <summary>
		/// Kept so the second capture, taken when the phase switches, uses the same Z value as the
		/// first.
		/// </summary>
		private float Priority;

		//FALSE = 輪郭消滅
		//TRUE = 出現 
		private bool Direction;
		public GlobalMotionWMosaic(GlobalMotionManager manager)
		: base(manager)
		{
			SetFrame(30.0f);
		}

		~GlobalMotionWMosaic()
		{
		}

		public override void Dispose()
		{
			if(captureTexture != null)
			{
				captureTexture.Dispose();
			}

			if(capturePlane != null)
			{
				capturePlane.Dispose();
			}

			base.Dispose();
		}

		public void Start(float frame, float size, int mode, float near)
		{
			SetFrame(frame);

			// float priority
			Priority = motionManager.cs2Data.PlanePriorityToZ(near);

			captureTexture = new CsGraphicCaptureTexture();
			captureTexture.Capture(Priority);
			capturePlane = new CsCapturePlane();

			if(mode == 0)
			{
				renderMode = CsCapturePlane.RenderMode.RfmosMosaic;
			}
			else
			{
				renderMode = CsCapturePlane.RenderMode.RfmosBlur;
			}

			capturePlane.SetTexture(renderMode, captureTexture, null);
			capturePlane.SetParentLayer(LayerSetManager.Instance.DefaultVisual2DLayerSet.RootLayer);

			blurSize = size;

			Direction = false;
			execMotion = true;

			// Applying Update(0) here sets the starting level (size 1) before the first frame is
			// drawn.
			Update(0f);
		}

		private void SetFrame(float frame)
		{
			fadeFrame = frame;
			// Each phase takes half the total: 30 frames gives 0.25 s per phase and 0.5 s overall.
			fadeTime = frame/ 60.0f * 0.5f;		//60フレーム＝１秒
		}

		public override bool Update(float deltaTime)
		{
			if(execMotion)
			{
				float size;
 
				if(Direction == false)
				{
					passTime += deltaTime;
					if(passTime >= fadeTime)
					{
						passTime = fadeTime;
						Direction = true;
					}

					// size is computed before passTime is cleared below, so the switch frame still
					// draws the full blurSize.
					size = Mathf.Lerp(1, blurSize, passTime/fadeTime);

					if(Direction == true)
					{
						passTime = 0;

						// The plane is deactivated while the screen is captured again, then shows
						// the new texture for the second phase.
						capturePlane.SetActive(false);

						captureTexture.Capture(Priority);

						capturePlane.SetActive(true);

						capturePlane.SetTexture(renderMode, captureTexture, null);
					}
				}
				else
				{
					passTime += deltaTime;
					if(passTime >= fadeTime)
					{
						passTime = fadeTime;
						execMotion = false;
						isDestroy = true;
					}

					// The factor is reversed here, so size runs from blurSize back down to 1.
					size = Mathf.Lerp(1, blurSize, 1.0f-(passTime/fadeTime));
				}

				if(renderMode == CsCapturePlane.RenderMode.RfmosMosaic)
				{
					size = SystemData.Instance.ScreenResolution.x / Mathf.Round(size);
				}

				capturePlane.SetBlurLevel(size);
			}

			return execMotion;
		}

		public override bool IsExecMotion()
		{
			return execMotion;
		}

		public override void TerminateMotion()
		{
			execMotion = false;
			isDestroy = true;
		}
	}

	/// <summary>
	/// Drives one particle system. Each frame it copies an attached plane's anchor, position and
	/// visibility into the system, and it can fade the system's alpha.
	/// </summary>
	internal class GlobalMotionParticle : GlobalMotionBase
	{
		private global::DalraDor.Particle.Cs2Particle.Cs2Particle cs2Particle = null;
		private global::DalraDor.CsPlaneBase AttachPlane = null;

		// パーティクルのフェードアルファ設定--
		private double fadeAlphaPassTime = 0.0f;
		private float fadeAlphaTime = 0.0f;
		private bool fadeAlpha = false;
		private byte fadeAlphaTarget = 255;
		private byte fadeAlphaStart = 255;
		// -----------------------------------

		public GlobalMotionParticle(GlobalMotionManager manager)
		: base(manager)
		{
		}

		~GlobalMotionParticle()
		{
		}

		public override void Dispose()
		{
			if(cs2Particle != null)
			{
				cs2Particle.Dispose();
				cs2Particle = null;
			}
			
			base.Dispose();
		}

		/// <summary>
		/// Any previous system is disposed first. If Initialize fails, the method returns false and
		/// execMotion stays unchanged, which is false for a new motion, so the manager disposes it
		/// on its next Update. If no plane matches the key "pl " + attachPl, the plane is not
		/// followed.
		/// </summary>
		public bool Start(string particleName, string texture, int particleCount, float priority, int attachPl, float[] param)
		{
			if(cs2Particle != null)
			{
				cs2Particle.Dispose();
				cs2Particle = null;
			}

			cs2Particle = global::DalraDor.Particle.Cs2Particle.Cs2Particle.Create();
			
			if(cs2Particle.Initialize(particleName, texture, particleCount, priority, attachPl, param) == false)
			{
				cs2Particle.Dispose();
				cs2Particle = null;
				
				return false;
			}
			
			cs2Particle.Play();

			AttachPlane = PlaneController.Instance.GetPlaneFromKey("pl " + attachPl);

			execMotion = true;

			return true;
		}

		public override bool Update(float deltaTime)
		{
			if(execMotion)
			{
				if(AttachPlane != null)
				{
					var status = AttachPlane.Status;
					cs2Particle.UpdateAttachPlaneStatus(status.Anchor, status.Position, status.IsDisplay);
				}

				// フェード処理--
				if(fadeAlpha)
				{
					fadeAlphaPassTime += deltaTime;
					byte alpha;
					// Once elapsed time reaches fadeAlphaTime, the target is set exactly and the
					// fade stops; a time of 0 jumps there on the next Update. Example: 255 to 0
					// over 1 s gives Lerp 127.5 at 0.5 s, cast to 127.
					if((float)fadeAlphaPassTime >= fadeAlphaTime)
					{
						alpha = fadeAlphaTarget;
						fadeAlpha = false;
					}
					else
					{
						alpha = (byte)Mathf.Lerp((float)fadeAlphaStart, (float)fadeAlphaTarget, (float)fadeAlphaPassTime/fadeAlphaTime);
					}
					SetAlpha(alpha);
				}
			}

			return execMotion;
		}

		public override bool IsExecMotion()
		{
			return execMotion;
		}

		public override void TerminateMotion()
		{
			execMotion = false;
			isDestroy = true;
		}

		public void SetAlpha(byte alpha)
		{
			if(cs2Particle != null)
			{
				cs2Particle.SetAlpha(alpha);
			}
		}

		/// <summary>
		/// Only records the fade; alpha first changes on the next Update, and only while the motion
		/// is running.
		/// </summary>
		public void FadeAlpha(float time, byte fromAlpha, byte toAlpha)
		{
			fadeAlphaTime = time;
			fadeAlphaTarget = toAlpha;
			fadeAlphaStart = fromAlpha;
			fadeAlphaPassTime = 0.0f;
			fadeAlpha = true;
		}

		public override void Active(bool active)
		{
			if(cs2Particle != null)
			{
				cs2Particle.Active(active);
			}
		}
	}
}

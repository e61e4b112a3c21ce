using UnityEngine;
using DalraDor.File;

namespace DalraDor.Particle.Cs2Particle
{
	/// <summary>
	/// A particle system over the screen: its own game object runs the emitter each frame and
	/// draws every living particle as a textured quad (Cs2ParticleMesh). GlobalMotionParticle
	/// creates, plays, fades and disposes it.
	/// </summary>
	public class Cs2Particle : Cs2ParticleBase
	{
		private Material material;
		private Texture2D texture;
		private Cs2ParticleMesh[] meshes = new Cs2ParticleMesh[0];
		private byte particleAlpha = 0xff;
		private bool play;

		/// <summary>
		/// A behaviour cannot be made with new: this gives it a game object of its own.
		/// </summary>
		public static Cs2Particle Create()
		{
			var gameObject = new GameObject("Cs2Particle");
			return gameObject.AddComponent<Cs2Particle>();
		}

		/// <summary>
		/// Sets up particleCount particles of the kind particleName (see EMITTER for the kinds' param)
		/// drawn with the IMAGE texture at priority. attachPl is the "pl" plane the caller follows
		/// through UpdateAttachPlaneStatus. False for an unknown kind, no particles or no texture.
		/// </summary>
		public bool Initialize(string particleName, string textureName, int particleCount, float priority, int attachPl, float[] param)
		{
			Vector2 screen = SingletonClass<SystemData>.Instance.ScreenResolution;
			if (particleCount <= 0 || !SetEmitter(particleName, param, priority, screen))
			{
				return false;
			}

			texture = SingletonClass<FileManager>.Instance.ReadTexture2D("IMAGE", textureName, true);
			if (texture == null)
			{
				return false;
			}
			material = Object.Instantiate(Resources.Load("Materials/ParticleMaterial") as Material);
			material.mainTexture = texture;

			// Particle positions are pixels from the screen's top-left corner, which sits here in
			// the world of the 2D layer sets; z -650 turns the mesh's depth priority/100 into the
			// planes' depth -(65000 - priority)/100.
			var parent = SingletonClass<SystemData>.Instance.PositionOffset2D + new Vector3(-screen.x / 2f, screen.y / 2f, -650f);
			meshes = new Cs2ParticleMesh[particleCount];
			var list = new PARTICLE[particleCount];
			for (int i = 0; i < particleCount; i++)
			{
				meshes[i] = new Cs2ParticleMesh(material, this, parent);
				meshes[i].SetPriority(priority);
				list[i] = meshes[i].particle;
			}
			SetParticles(list);

			gameObject.name = "Particle : " + particleName + " (" + textureName + " x" + particleCount + (attachPl >= 0 ? ", pl " + attachPl : "") + ")";
			return true;
		}

		/// <summary>
		/// Starts emitting; the particles move from the next frame on.
		/// </summary>
		public void Play()
		{
			play = true;
		}

		/// <summary>
		/// An inactive system neither moves nor draws (while a save or load screen is up).
		/// </summary>
		public void Active(bool active)
		{
			gameObject.SetActive(active);
		}

		/// <summary>
		/// The alpha every particle is drawn with, on top of its own fade.
		/// </summary>
		public void SetAlpha(byte alpha)
		{
			particleAlpha = alpha;
		}

		/// <summary>
		/// Follows the attached plane: the particles move with the plane's top-left corner
		/// (position less anchor) and show only while it shows.
		/// </summary>
		public void UpdateAttachPlaneStatus(Vector3 anchor, Vector3 position, bool isDisplay)
		{
			attachOffset = new Vector3(position.x - anchor.x, position.y - anchor.y, 0f);
			attachDisplay = isDisplay;
		}

		public void Dispose()
		{
			play = false;
			meshes = new Cs2ParticleMesh[0];
			SetParticles(new PARTICLE[0]);
			if (material != null)
			{
				Object.Destroy(material);
				material = null;
			}
			if (texture != null)
			{
				Object.Destroy(texture);
				texture = null;
			}
			Object.Destroy(gameObject);
		}

		private void Update()
		{
			if (!play)
			{
				return;
			}
			UpdateParticles(Time.deltaTime);
			if (!attachDisplay)
			{
				return;
			}
			for (int i = 0; i < meshes.Length; i++)
			{
				if (particles[i].alive)
				{
					meshes[i].UpdateParticle(this, particleAlpha);
					meshes[i].Draw();
				}
			}
		}
	}
}

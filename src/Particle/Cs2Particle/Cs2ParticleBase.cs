using UnityEngine;

namespace DalraDor.Particle.Cs2Particle
{
	/// <summary>
	/// The emitter: a fixed pool of particles emitted from an area in a direction, moved by speed,
	/// gravity and sway (or along a spline path), turned, faded, and dead when their life ends or
	/// they leave the screen. A dead particle is emitted again, one every life/count frames, so the
	/// pool stays full. Positions are pixels from the screen's top-left corner, y down; times are
	/// frames at 60 a second, as the global motions count them.
	/// </summary>
	public class Cs2ParticleBase : MonoBehaviour
	{
		public enum BLENDMODE
		{
			BM_NORM,
			BM_ADD1,
			BM_ADD2,
			BM_MUL,
			BM_INV,
			BM_DBL,
		}

		/// <summary>
		/// One corner of a particle's quad: position, texture coordinate and colour.
		/// </summary>
		public class VERTEX
		{
			public Vector3 v;
			public Vector2 tx;
			public Color col;
		}

		/// <summary>
		/// One particle: the quad corners and what Cs2ParticleMesh draws (pos with the priority as
		/// z, rot in radians, scale, col, anchor as the turning point), then its motion state.
		/// </summary>
		public class PARTICLE
		{
			public VERTEX[] p;
			public Vector3 pos;
			public Vector3 rot;
			public Vector3 scale = Vector3.one;
			public Vector3 anchor;
			public Color32 col;

			public bool alive;
			/// <summary>Frames lived, and frames to live.</summary>
			public float age;
			public float life;
			/// <summary>Where the particle is without its sway; on a path, its offset from the path.</summary>
			public cs2ParticleVector3 basePos;
			/// <summary>Pixels and radians a frame.</summary>
			public cs2ParticleVector3 speed;
			public cs2ParticleVector3 rotSpeed;
			public float swayPhase;
		}

		/// <summary>
		/// The settings of a particle kind. param of Initialize overrides them in this order: speed
		/// (pixels a frame), direction (degrees, 0 right, 90 down), spread (± degrees), life
		/// (frames), scale, scale range (±), turn (± degrees a frame), sway (pixels), gravity
		/// (pixels a frame², down), blend mode (BLENDMODE number), area x, y, width, height; then x,
		/// y pairs of a path (at most 20 points) that every particle follows over its life, offset
		/// by where it was emitted in the area.
		/// </summary>
		protected class EMITTER
		{
			public float speed;
			public float direction;
			public float spread;
			public float life;
			public float scale;
			public float scaleRange;
			public float turn;
			public float sway;
			public float gravity;
			public float blend;
			public Rect area;

			public EMITTER(float speed, float direction, float spread, float life, float scale, float scaleRange,
				float turn, float sway, float gravity, BLENDMODE blend, Rect area)
			{
				this.speed = speed;
				this.direction = direction;
				this.spread = spread;
				this.life = life;
				this.scale = scale;
				this.scaleRange = scaleRange;
				this.turn = turn;
				this.sway = sway;
				this.gravity = gravity;
				this.blend = (float)blend;
				this.area = area;
			}

			public void Override(float[] param)
			{
				if (param == null)
				{
					return;
				}
				float[] values = { speed, direction, spread, life, scale, scaleRange, turn, sway, gravity, blend,
					area.x, area.y, area.width, area.height };
				for (int i = 0; i < values.Length && i < param.Length; i++)
				{
					values[i] = param[i];
				}
				speed = values[0]; direction = values[1]; spread = values[2]; life = values[3];
				scale = values[4]; scaleRange = values[5]; turn = values[6]; sway = values[7];
				gravity = values[8]; blend = values[9];
				area = new Rect(values[10], values[11], values[12], values[13]);
			}
		}

		/// <summary>Frames one sway to and fro takes.</summary>
		private const float swayFrames = 120f;
		/// <summary>Frames a new particle takes to fade in; it fades out over the last fifth of its life.</summary>
		private const float fadeInFrames = 10f;
		private const int pathPointMax = 20;

		public BLENDMODE BlendMode { get; protected set; }

		protected PARTICLE[] particles = new PARTICLE[0];
		protected EMITTER emitter;
		protected Vector2 screenSize;
		protected float priority;
		/// <summary>Where the attached plane moves the particles, and whether it shows them.</summary>
		protected Vector3 attachOffset = Vector3.zero;
		protected bool attachDisplay = true;

		private cs2ParticleSpline path;
		private float emitWait;

		/// <summary>
		/// The kinds by name (lower case), with the area given the screen size.
		/// </summary>
		protected static EMITTER GetKind(string name, Vector2 screen)
		{
			Rect top = new Rect(0f, -32f, screen.x, 0f);
			switch (name.ToLowerInvariant())
			{
				case "snow":
					return new EMITTER(1.5f, 90f, 15f, 600f, 0.6f, 0.3f, 0f, 20f, 0f, BLENDMODE.BM_NORM, top);
				case "rain":
					return new EMITTER(18f, 100f, 3f, 90f, 1f, 0.2f, 0f, 0f, 0.2f, BLENDMODE.BM_NORM, top);
				case "sakura":
					return new EMITTER(2f, 100f, 25f, 600f, 0.7f, 0.3f, 3f, 30f, 0f, BLENDMODE.BM_NORM, top);
				case "light":
					return new EMITTER(1f, 270f, 20f, 300f, 0.5f, 0.3f, 0f, 10f, 0f, BLENDMODE.BM_ADD1,
						new Rect(0f, screen.y + 32f, screen.x, 0f));
				case "path":
					return new EMITTER(0f, 0f, 0f, 120f, 1f, 0f, 0f, 0f, 0f, BLENDMODE.BM_NORM, new Rect(0f, 0f, 0f, 0f));
			}
			return null;
		}

		/// <summary>
		/// Sets the emitter up from a kind and its overriding param; false for an unknown kind.
		/// The pool is handed in by SetParticles.
		/// </summary>
		protected bool SetEmitter(string name, float[] param, float priority, Vector2 screen)
		{
			emitter = GetKind(name ?? "", screen);
			if (emitter == null)
			{
				return false;
			}
			emitter.Override(param);
			if (emitter.life < 1f)
			{
				emitter.life = 1f;
			}
			int blend = (int)emitter.blend;
			BlendMode = (blend < 0 || blend > (int)BLENDMODE.BM_DBL) ? BLENDMODE.BM_NORM : (BLENDMODE)blend;
			this.priority = priority;
			screenSize = screen;

			path = null;
			if (param != null && param.Length >= 18)
			{
				path = new cs2ParticleSpline();
				for (int i = 14; i + 1 < param.Length && (i - 14) / 2 < pathPointMax; i += 2)
				{
					path.addSpline(new cs2ParticleVector3(param[i], param[i + 1], 0f));
				}
				path.build(emitter.life);
			}
			return true;
		}

		/// <summary>
		/// The pool the emitter fills; each particle turns about the centre of its quad.
		/// </summary>
		protected void SetParticles(PARTICLE[] list)
		{
			particles = list;
			foreach (var particle in particles)
			{
				particle.alive = false;
				particle.anchor = particle.p[3].v * 0.5f;
			}
			emitWait = 0f;
		}

		/// <summary>
		/// One step: dead particles are emitted as their turn comes, the living ones move, turn
		/// and fade, and those past their life or off the screen die.
		/// </summary>
		protected void UpdateParticles(float deltaTime)
		{
			if (emitter == null || particles.Length == 0)
			{
				return;
			}
			float frames = deltaTime * 60f;

			float interval = emitter.life / particles.Length;
			emitWait -= frames;
			foreach (var particle in particles)
			{
				if (emitWait > 0f)
				{
					break;
				}
				if (!particle.alive)
				{
					Emit(particle);
					emitWait += interval;
				}
			}
			if (emitWait < 0f)
			{
				// Every particle is alive: the next one goes out as soon as one dies.
				emitWait = 0f;
			}

			foreach (var particle in particles)
			{
				if (particle.alive)
				{
					Move(particle, frames);
				}
			}
		}

		private void Emit(PARTICLE particle)
		{
			Rect area = emitter.area;
			var start = new cs2ParticleVector3(area.x + Random.value * area.width, area.y + Random.value * area.height, 0f);
			if (path != null)
			{
				// On a path the area only spreads the particles about it.
				start = start - new Vector3(area.x + area.width / 2f, area.y + area.height / 2f, 0f);
			}
			particle.basePos = start;

			// The direction turns the unit x axis; with y down, 90 degrees points down the screen.
			float angle = (emitter.direction + Random.Range(-emitter.spread, emitter.spread)) * Mathf.Deg2Rad;
			var turn = new cs2ParticleMatrix3();
			turn.setZRotation(angle);
			particle.speed = turn.transform(new cs2ParticleVector3(1f, 0f, 0f)) * emitter.speed;

			float spin = emitter.turn * Mathf.Deg2Rad;
			particle.rotSpeed = new cs2ParticleVector3(Random.Range(-spin, spin) * 0.5f, Random.Range(-spin, spin) * 0.5f,
				Random.Range(-spin, spin));
			particle.rot = Vector3.zero;

			float scale = Mathf.Max(0.05f, emitter.scale + Random.Range(-emitter.scaleRange, emitter.scaleRange));
			particle.scale = new Vector3(scale, scale, 1f);
			particle.swayPhase = Random.value * Mathf.PI * 2f;
			particle.life = emitter.life;
			particle.age = 0f;
			particle.alive = true;
			Move(particle, 0f);
		}

		private void Move(PARTICLE particle, float frames)
		{
			particle.age += frames;
			if (particle.age >= particle.life)
			{
				particle.alive = false;
				return;
			}

			particle.speed.y += emitter.gravity * frames;
			particle.basePos = particle.basePos + particle.speed * frames;
			particle.rot = particle.rot + new Vector3(particle.rotSpeed.x, particle.rotSpeed.y, particle.rotSpeed.z) * frames;

			cs2ParticleVector3 position = particle.basePos;
			if (path != null)
			{
				position = path.getPosition(particle.age) + particle.basePos;
			}
			float sway = emitter.sway * Mathf.Sin(particle.age / swayFrames * Mathf.PI * 2f + particle.swayPhase);
			particle.pos = new Vector3(position.x + sway + attachOffset.x, position.y + attachOffset.y, priority);

			// Off the screen by more than the quad's size and the sway, it is gone for good.
			float margin = 64f + Mathf.Abs(emitter.sway) + Mathf.Max(particle.p[3].v.x, particle.p[3].v.y) * particle.scale.x;
			if (position.x < -margin || position.x > screenSize.x + margin || position.y < -margin || position.y > screenSize.y + margin)
			{
				particle.alive = false;
				return;
			}

			float fade = Mathf.Min(particle.age / fadeInFrames, (particle.life - particle.age) / (particle.life * 0.2f));
			particle.col = new Color32(0xff, 0xff, 0xff, (byte)(0xff * Mathf.Clamp01(fade)));
		}
	}
}

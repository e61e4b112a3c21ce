namespace DalraDor.Particle.Cs2Particle
{
	public class Cs2ParticleBase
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

		public class VERTEX
		{
		}

		public class PARTICLE
		{
			public VERTEX[] p;
		}
	}
}

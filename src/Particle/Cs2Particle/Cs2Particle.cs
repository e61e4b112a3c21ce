namespace DalraDor.Particle.Cs2Particle
{
	public class Cs2Particle : Cs2ParticleBase
	{
	}
}

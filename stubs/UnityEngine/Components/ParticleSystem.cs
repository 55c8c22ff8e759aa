// Stand-in for UnityEngine.ParticleSystem (plain engine stand-in; draws nothing).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void SetParticles(Particle[] particles, int size)
		{
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public float startLifetime { get; set; }
			public float startSize { get; set; }
			public Color32 startColor { get; set; }

			// The engine's old (obsolete) name for remainingLifetime, which the game uses.
			public float lifetime { get; set; }
		}
	}
}

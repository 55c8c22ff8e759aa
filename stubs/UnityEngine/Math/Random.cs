// Stand-in for UnityEngine.Random (plain engine stand-in; backed by System.Random).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>
		/// A seed here starts a System.Random sequence, so the numbers that follow differ from
		/// those Unity's own generator gives for the same seed.
		/// </summary>
		public static void InitState(int seed) { rng = new System.Random(seed); }

		// Between 0 and 1, both included.
		public static float value { get { return (float)(rng.Next(0x1000001) / (double)0x1000000); } }

		// Max excluded; returns min when max <= min.
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = (float)(rng.NextDouble() * 2.0 * System.Math.PI);
				float r = Mathf.Sqrt((float)rng.NextDouble());
				return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = (float)(rng.NextDouble() * 2.0 * System.Math.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
			}
		}

		public static Vector3 insideUnitSphere { get { return onUnitSphere * System.MathF.Cbrt((float)rng.NextDouble()); } }
	}
}

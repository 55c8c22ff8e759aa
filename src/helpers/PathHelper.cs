using UnityEngine;

namespace helpers
{
	/// <summary>
	/// Path queries in the parameter iTween.PointOnPath takes: 0 at the first point, 1 at the last.
	/// </summary>
	public static class PathHelper
	{
		private const int SAMPLES_PER_POINT = 20;

		/// <summary>
		/// The percentage of the path point nearest to point. It samples the path evenly in the
		/// parameter, then narrows the search between the neighbours of the best sample.
		/// </summary>
		public static float GetClosestPercentageOnPath(Vector3 point, Vector3[] path)
		{
			if (path == null || path.Length < 2)
			{
				return 0f;
			}

			int samples = path.Length * SAMPLES_PER_POINT;
			float step = 1f / samples;
			float best = 0f;
			float bestDistance = float.MaxValue;
			for (int i = 0; i <= samples; i++)
			{
				float distance = (iTween.PointOnPath(path, i * step) - point).sqrMagnitude;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = i * step;
				}
			}

			float low = Mathf.Max(0f, best - step);
			float high = Mathf.Min(1f, best + step);
			for (int i = 0; i < 20; i++)
			{
				float a = low + (high - low) / 3f;
				float b = high - (high - low) / 3f;
				if ((iTween.PointOnPath(path, a) - point).sqrMagnitude < (iTween.PointOnPath(path, b) - point).sqrMagnitude)
				{
					high = b;
				}
				else
				{
					low = a;
				}
			}
			return (low + high) / 2f;
		}
	}
}

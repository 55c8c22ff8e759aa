// Stand-in for UnityEngine.AnimationState (plain engine stand-in; keeps its settings, time does not run).
namespace UnityEngine
{
	public class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}
	}
}

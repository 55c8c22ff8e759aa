// Stand-in for UnityEngine.AnimationState (plain engine stand-in; Animation holds none, so none is ever made).
namespace UnityEngine
{
	public class AnimationState
	{
		public float speed { get; set; } = 1f;
		public float time { get; set; }

		public float length
		{
			get { return 0f; }
		}
	}
}

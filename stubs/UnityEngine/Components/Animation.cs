// Stand-in for UnityEngine.Animation (plain engine stand-in; holds no clips, so nothing plays).
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public AnimationState this[string name]
		{
			get { return null; }
		}

		public AnimationClip GetClip(string name)
		{
			return null;
		}

		public int GetClipCount()
		{
			return 0;
		}

		// False: there is no such clip.
		public bool Play(string animation)
		{
			return false;
		}

		public bool IsPlaying(string name)
		{
			return false;
		}

		public void CrossFade(string animation)
		{
		}
	}
}

// Stand-in for UnityEngine.Animation (plain engine stand-in; plays silently, keeps which clip plays).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in m_States)
				{
					if (state.name == name)
						return state;
				}
				return null;
			}
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state != null ? state.clip : null;
		}

		public int GetClipCount()
		{
			return m_States.Count;
		}

		// Stops the other clips and starts this one from the beginning; false when there is no such clip.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState other in m_States)
				other.enabled = false;
			state.enabled = true;
			state.time = 0f;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}
	}
}

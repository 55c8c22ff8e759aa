// Stand-in for UnityEngine.Events.UnityEvent (plain engine stand-in; a list of listeners).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		// Runs the listeners in the order they were added.
		public void Invoke()
		{
			foreach (UnityAction call in m_Listeners.ToArray())
				call();
		}
	}
}

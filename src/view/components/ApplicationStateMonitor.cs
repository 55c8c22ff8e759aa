using System;
using UnityEngine;

namespace view.components
{
	/// <summary>
	/// Passes the engine's pause message on as OnApplicationPaused (the app going to the
	/// background), so the game can be saved.
	/// </summary>
	public class ApplicationStateMonitor : MonoBehaviour
	{
		public event EventHandler OnApplicationPaused;

		void OnApplicationPause(bool paused)
		{
			if (paused && OnApplicationPaused != null)
			{
				OnApplicationPaused(this, EventArgs.Empty);
			}
		}
	}
}

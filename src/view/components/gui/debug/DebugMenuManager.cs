/*
 * Keeps the debug menu hidden from Start and afterwards shows or hides it whenever the unlocker's
 * IsActive value changes.
 */
using UnityEngine;

namespace view.components.gui.debug
{
	public class DebugMenuManager : MonoBehaviour
	{
		[SerializeField]
		private DebugUnlocker _debugUnlocker;

		[SerializeField]
		private DebugMenu _menu;

		public DebugMenu DebugMenu
		{
			get { return _menu; }
		}

		private void Start()
		{
			_menu.gameObject.SetActive(false);
			_debugUnlocker.OnActivated += DebugUnlocker_OnActivated;
		}

		private void DebugUnlocker_OnActivated(bool isActive)
		{
			_menu.gameObject.SetActive(isActive);
		}
	}
}

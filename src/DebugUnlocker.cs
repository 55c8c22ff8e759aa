/*
 * Holds an on/off flag for the debug menu. OnActivated is raised with the new value only when a
 * set actually changes it, so repeated identical assignments stay silent. Close clears the flag
 * and the toggle state.
 */
using UnityEngine;

public class DebugUnlocker : MonoBehaviour
{
	public delegate void DebugUnlockerEventHandler(bool isActive);
	public event DebugUnlockerEventHandler OnActivated;
	public bool IsActive
	{
		get { return _isActive; }
		set
		{
			if (_isActive != value)
			{
				_isActive = value;
				if (OnActivated != null)
				{
					OnActivated(value);
				}
			}
		}
	}

	private bool _isActive;

	private bool _repeatedToggle = false;

	/// <summary>
	/// Disables debug menu activation.
	/// </summary>
	public void Close()
	{
		IsActive = false;
		_repeatedToggle = false;
	}
}

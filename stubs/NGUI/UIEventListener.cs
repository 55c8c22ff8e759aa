// Stand-in for NGUI's UIEventListener (plain GUI stand-in; holds the click delegate of its object).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
			listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	// The click message NGUI's camera sends; SendMessage("OnClick") stands in for a tap.
	private void OnClick()
	{
		if (onClick != null)
			onClick(gameObject);
	}
}

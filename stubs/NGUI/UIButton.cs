// Stand-in for NGUI's UIButton (plain GUI stand-in; keeps its state and its onClick delegates).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public GameObject tweenTarget;
	public Color defaultColor = Color.white;

	// The click message NGUI's camera sends; SendMessage("OnClick") stands in for a tap.
	private void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}

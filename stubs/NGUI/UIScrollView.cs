// Stand-in for NGUI's UIScrollView (plain GUI stand-in; nothing is ever dragged or scrolled).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public bool isDragging
	{
		get { return false; }
	}

	public void ResetPosition()
	{
	}
}

// Stand-in for NGUI's UIGrid (plain GUI stand-in; lays nothing out).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public bool repositionNow;
}

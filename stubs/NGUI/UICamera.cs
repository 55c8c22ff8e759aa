// Stand-in for NGUI's UICamera (plain GUI stand-in; only the shared event state, no event handling).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Vector2 lastEventPosition;
	public static GameObject fallThrough;
}

// Stand-in for NGUI's UIEventTrigger (plain GUI stand-in; a marker component, nothing wired).
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
}

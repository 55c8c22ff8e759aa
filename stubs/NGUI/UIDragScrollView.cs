// Stand-in for NGUI's UIDragScrollView (plain GUI stand-in; a marker component).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}

// Stand-in for NGUI's UIPanel (plain GUI stand-in; keeps its depth).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int depth;
}

// Stand-in for NGUI's UIAtlas (plain GUI stand-in; holds the atlas material).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}

// Stand-in for NGUI's UITexture (plain GUI stand-in; keeps its material).
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material;

	// Not NGUI: the game's own addition. Snaps to whole pixels like MakePixelPerfect but keeps the
	// size and scale the caller has just set.
	public void MakePixelPerfectBlueprintPanel()
	{
		Vector3 scale = transform.localScale;
		MakePixelPerfect();
		transform.localScale = scale;
	}
}

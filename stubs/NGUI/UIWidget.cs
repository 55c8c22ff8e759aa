// Stand-in for NGUI's UIWidget (plain GUI stand-in; keeps its size, depth and colour, draws nothing).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Center,
	}

	public int width = 100;
	public int height = 100;
	public int depth;
	public Color color = Color.white;
	public Pivot rawPivot = Pivot.Center;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public void MarkAsChanged()
	{
	}

	// Snaps the widget to whole pixels and takes off any scaling.
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
		transform.localScale = Vector3.one;
	}
}

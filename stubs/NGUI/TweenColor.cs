// Stand-in for NGUI's TweenColor (plain GUI stand-in; tints the widget on its object).
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float value)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color = Color.Lerp(from, to, value);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = UITweener.Begin<TweenColor>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		tween.from = widget != null ? widget.color : Color.white;
		tween.to = color;
		return tween;
	}
}

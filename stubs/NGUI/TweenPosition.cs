// Stand-in for NGUI's TweenPosition (plain GUI stand-in; moves the local, or world, position).
using UnityEngine;

/// <summary>
/// Lerps the local or, with worldSpace, world position from where Begin found it to pos.
/// </summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	private Vector3 current
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set
		{
			if (worldSpace)
				transform.position = value;
			else
				transform.localPosition = value;
		}
	}

	protected override void OnUpdate(float value)
	{
		current = from * (1f - value) + to * value;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin(go, duration, pos, false);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition tween = UITweener.Begin<TweenPosition>(go, duration);
		tween.worldSpace = worldSpace;
		tween.from = tween.current;
		tween.to = pos;
		return tween;
	}
}

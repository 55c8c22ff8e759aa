// Stand-in for NGUI's UITweener (plain GUI stand-in; runs on game time and ends on its end value).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
	}

	public float delay;
	public float duration = 1f;
	public Method method = Method.Linear;
	public AnimationCurve animationCurve;

	private float factor;
	private bool forward = true;
	private bool started;
	private float startTime;

	// Gets or adds the tween on go and plays it forward from its start.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.started = false;
		tween.duration = duration;
		tween.factor = 0f;
		tween.forward = true;
		tween.enabled = true;
		return tween;
	}

	public void PlayForward()
	{
		forward = true;
		enabled = true;
	}

	public void PlayReverse()
	{
		forward = false;
		enabled = true;
	}

	// Applies the eased position along the tween, 0 = from, 1 = to.
	protected abstract void OnUpdate(float value);

	// The delay counts again each time the tween is switched on.
	protected void Update()
	{
		if (!started)
		{
			started = true;
			startTime = Time.time + delay;
		}
		if (Time.time < startTime)
			return;

		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		factor = Mathf.Clamp01(forward ? factor + step : factor - step);

		float value = factor;
		if (method == Method.EaseIn)
			value = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - factor));
		else if (method == Method.EaseOut)
			value = Mathf.Sin(0.5f * Mathf.PI * factor);
		if (animationCurve != null && animationCurve.keys.Length > 0)
			value = animationCurve.Evaluate(value);
		OnUpdate(value);

		if (factor == (forward ? 1f : 0f))
			enabled = false;
	}

	protected void OnDisable()
	{
		started = false;
	}
}

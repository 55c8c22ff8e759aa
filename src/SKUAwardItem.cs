/*
 * Shows one awarded model as a card that slides in, pauses, then flies to a target widget while
 * shrinking and fading. Start records the resting and centre positions once. Show loads the
 * model's large image into a fresh material and starts the animation coroutine after a delay.
 * Reset puts the card back at rest, fully visible, and unloads its last texture. OnAnimationDone
 * is raised after the fade-out sound, so a parent panel can count finished cards.
 */
using view.components.sound;
using model.vo.island;
using model.vo.legomodel;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SKUAwardItem : MonoBehaviour
{
	public event EventHandler<EventArgs> OnAnimationDone;

	[SerializeField]
	private UITexture _modelImage;

	[SerializeField]
	private UIWidget _targetPosition;

	[SerializeField]
	private UIWidget _centerPosition;

	private Vector2 _inPos;

	private Vector2 _outPos;

	private Material _material;

	private void Start()
	{
		// The resting position is the slide-out point; the slide-in point keeps its x and takes
		// the centre widget's y.
		_outPos = gameObject.transform.localPosition;
		_inPos = new Vector2(_outPos.x, _centerPosition.transform.localPosition.y);
	}

	public void Show(ModelGameData item, float delay)
	{
		Shader shader = Shader.Find("Unlit/Transparent Colored");
		// The resource path repeats the model id as folder and file name, so each model needs its
		// own ImageLarge folder.
		Texture2D texture = Resources.Load<Texture>("Models/" + item.id + "/ImageLarge/" + item.id) as Texture2D;

		// The material made by the previous Show is released before a new one is made.
		if (_material != null)
			Destroy(_material);
		_material = new Material(shader);
		_modelImage.material = _material;

		// The widget is resized to a fixed 272 by 148 whatever the texture's own size.
		_modelImage.material.mainTexture = texture;
		_modelImage.width = 272;
		_modelImage.height = 148;
		AnimateIn(delay);
	}

	private void AnimateIn(float delay)
	{
		StartCoroutine(DoAnimateIn(delay));
	}

	public void Reset()
	{
		gameObject.transform.localPosition = _outPos;
		gameObject.transform.localScale = new Vector2(1, 1);
		GetComponent<UIWidget>().alpha = 1;
		// The texture came from Resources.Load in Show, so it is unloaded here before the next
		// Show loads another.
		if (_modelImage.material != null)
		{
			Resources.UnloadAsset(_modelImage.material.mainTexture);
		}
	}

	IEnumerator DoAnimateIn(float delay)
	{
		yield return new WaitForSeconds(delay);

		AudioSource srcPop = SoundManager.instance.PlaySound(SoundNames.FX_NEW_POPUP);
		// Random.Range with int arguments excludes the upper bound, so the pitch is 1 or 2.
		srcPop.pitch = UnityEngine.Random.Range(1, 3);
		float inTime = 0.3f;
		TweenPosition tweenIn = TweenPosition.Begin(gameObject, inTime, _inPos);
		tweenIn.method = UITweener.Method.EaseOut;

		// The card holds at the centre for 1.5 s after its 0.3 s slide-in.
		yield return new WaitForSeconds(inTime + 1.5f);

		float flyTime = 0.3f;
		float animationTime = 0.5f;
		// The final true makes the tween use the target's world position, not a local one.
		TweenPosition tweenFly = TweenPosition.Begin(gameObject, flyTime, _targetPosition.transform.position, true);
		tweenFly.method = UITweener.Method.EaseOut;

		TweenScale tweenScale = TweenScale.Begin(gameObject, flyTime, new Vector2(0.1f, 0.1f));
		tweenScale.method = UITweener.Method.EaseOut;

		// The fade lasts 0.5 s, longer than the 0.3 s fly and shrink, so the card is still fading
		// when it arrives.
		TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, animationTime, 0);
		tweenAlpha.method = UITweener.Method.EaseIn;

		yield return new WaitForSeconds(animationTime);
		AudioSource srcEnd = SoundManager.instance.PlaySound(SoundNames.FX_BRICK_COLLECT_END);
		srcEnd.pitch = UnityEngine.Random.Range(1, 3);

		if (OnAnimationDone != null)
			OnAnimationDone(this, null);
	}
}

using UnityEngine;
using input;
using model.vo;

/// <summary>
/// Follows one finger (or the mouse) from press to release and classifies it: DOWN on the first
/// frame, then SWIPE once it has moved, HOLD once it has stayed put, or CLICK when it is released
/// before either.
/// </summary>
public class TouchGesture
{
	public enum GESTURE_TYPE
	{
		NONE,
		DOWN,
		CLICK,
		SWIPE,
		HOLD
	}

	// Android's baseline density; used when the device reports none, and as the unit of
	// relativeDelta.
	private const float REFERENCE_DPI = 160f;
	// Moving more than a sixteenth of an inch makes a press a swipe.
	private const float SWIPE_DISTANCE_INCH = 1f / 16f;
	private const uint HOLD_TIME_MS = 500;

	public static float dpi
	{
		get { return Screen.dpi > 0 ? Screen.dpi : REFERENCE_DPI; }
	}

	private Vector2 startPosition;
	private uint startTime;
	private bool typeChanged;

	public TouchGesture(TouchData first)
	{
		id = first.id;
		startPosition = new Vector2(first.x, first.y);
		position = startPosition;
		startTime = first.time;
		onStart = true;
		SetType(GESTURE_TYPE.DOWN);

		// Pressed and released within one frame.
		if (first.touchState == TouchState.TOUCH_UP)
		{
			onEnd = true;
			SetType(GESTURE_TYPE.CLICK);
		}
	}

	public int id { get; private set; }

	public GESTURE_TYPE type { get; private set; }

	/// <summary>
	/// True only for the frame the gesture was created in.
	/// </summary>
	public bool onStart { get; private set; }

	/// <summary>
	/// True for the frame the finger was lifted in.
	/// </summary>
	public bool onEnd { get; private set; }

	public Vector2 position { get; private set; }

	/// <summary>
	/// Movement since the previous frame.
	/// </summary>
	public Vector2 currentDelta { get; private set; }

	public Vector2 totalDelta
	{
		get { return position - startPosition; }
	}

	public void UpdateData(TouchData data)
	{
		onStart = false;
		typeChanged = false;

		Vector2 newPosition = new Vector2(data.x, data.y);
		currentDelta = newPosition - position;
		position = newPosition;

		if (type == GESTURE_TYPE.DOWN || type == GESTURE_TYPE.HOLD)
		{
			if (totalDelta.magnitude > dpi * SWIPE_DISTANCE_INCH)
			{
				SetType(GESTURE_TYPE.SWIPE);
			}
			else if (type == GESTURE_TYPE.DOWN && ElapsedMs(data.time) >= HOLD_TIME_MS)
			{
				SetType(GESTURE_TYPE.HOLD);
			}
		}

		if (data.touchState == TouchState.TOUCH_UP)
		{
			onEnd = true;
			if (type == GESTURE_TYPE.DOWN)
			{
				SetType(GESTURE_TYPE.CLICK);
			}
		}
	}

	public InputVO ToInputVO()
	{
		InputVO vo = new InputVO();
		switch (type)
		{
			case GESTURE_TYPE.CLICK:
				vo.type = InputVO.INPUT_TYPE.CLICK;
				break;
			case GESTURE_TYPE.SWIPE:
				vo.type = InputVO.INPUT_TYPE.DRAG;
				break;
			case GESTURE_TYPE.HOLD:
				vo.type = InputVO.INPUT_TYPE.HOLD;
				break;
			default:
				vo.type = InputVO.INPUT_TYPE.DOWN;
				break;
		}
		vo.posititon = position;
		vo.delta = currentDelta;
		vo.totalDelta = totalDelta;
		// The same movement in pixels at the reference density, so it feels alike on every screen.
		vo.relativeDelta = currentDelta * (REFERENCE_DPI / dpi);
		// onDown marks the first event of a down, swipe or hold; a click is a release.
		vo.onDown = typeChanged && !onEnd;
		vo.onUp = onEnd;
		return vo;
	}

	private void SetType(GESTURE_TYPE newType)
	{
		typeChanged = type != newType;
		type = newType;
	}

	private uint ElapsedMs(uint time)
	{
		// The clock restarts when a level loads.
		return time >= startTime ? time - startTime : 0;
	}
}

// Stand-in for UnityEngine.Input (plain engine stand-in; reads state that the player or a test sets).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly bool[] mouseHeld = new bool[3];
		static readonly bool[] mouseDown = new bool[3];
		static readonly bool[] mouseUp = new bool[3];
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static List<Touch> touchList = new List<Touch>();

		// Not in the engine: set by the player or a test.
		public static Vector3 mousePosition { get; set; }

		public static int touchCount
		{
			get { return touchList.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}

		public static bool GetMouseButton(int button)
		{
			return mouseHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouseDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return mouseUp[button];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			axes.TryGetValue(axisName, out value);
			return value;
		}

		// Not in the engine: presses or releases a key; GetKeyDown reads true until the frame ends.
		public static void SetKey(KeyCode key, bool held)
		{
			if (held && keysHeld.Add(key))
				keysDown.Add(key);
			if (!held)
				keysHeld.Remove(key);
		}

		// Not in the engine: the touches of this frame.
		public static void SetTouches(params Touch[] touches)
		{
			touchList = new List<Touch>(touches);
		}

		// Not in the engine: called by the engine after each frame. Clears this frame's presses,
		// releases and axes; ended touches go, the others become stationary.
		public static void EndFrame()
		{
			for (int i = 0; i < mouseDown.Length; i++)
			{
				mouseDown[i] = false;
				mouseUp[i] = false;
			}
			keysDown.Clear();
			axes.Clear();
			List<Touch> kept = new List<Touch>();
			foreach (Touch touch in touchList)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					continue;
				Touch t = touch;
				t.phase = TouchPhase.Stationary;
				kept.Add(t);
			}
			touchList = kept;
		}

		// Not in the engine: releases everything (Engine.Reset).
		public static void Reset()
		{
			EndFrame();
			for (int i = 0; i < mouseHeld.Length; i++)
				mouseHeld[i] = false;
			keysHeld.Clear();
			touchList = new List<Touch>();
			mousePosition = Vector3.zero;
		}
	}
}

// Stand-in for UnityEngine.Input (plain engine stand-in; reads state that the player or a test sets).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static List<Touch> touchList = new List<Touch>();

		// There is no mouse: it stays at the origin, its buttons are never pressed and it has no scroll wheel.
		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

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
			return false;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return false;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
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

		// Not in the engine: called by the engine after each frame. Clears this frame's key presses;
		// ended touches go, the others become stationary.
		public static void EndFrame()
		{
			keysDown.Clear();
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
			keysDown.Clear();
			keysHeld.Clear();
			touchList = new List<Touch>();
		}
	}
}

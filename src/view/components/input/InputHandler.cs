/*
 * Turns mouse or touch input into TouchGesture objects kept per pointer id, and raises OnNewInput
 * with an InputVO for each active gesture. It also raises synthetic ZOOM events, either from two
 * swiping fingers or from the scroll wheel. Each Update polls pointers through GetTouchCount and
 * GetTouchPoint, updates or creates gestures, and reports them. Ended gestures are removed before
 * the pinch check runs.
 */
using UnityEngine;
using System.Collections.Generic;
using model.vo;
using input;

namespace view.components.input {
	public class InputHandler : MonoBehaviour {
		/// <summary>
		/// Keyed by finger id, or by the fixed id 1 in mouse mode, so a pointer keeps the same
		/// gesture across frames until its gesture reports onEnd.
		/// </summary>
		private Dictionary<int, TouchGesture> gestures = new Dictionary<int, TouchGesture>();

		public delegate void NewInputHandler(InputVO inputVo);

		public event NewInputHandler OnNewInput;

		/// <summary>
		/// Builds a named GameObject carrying this component and marks it to survive scene loads,
		/// so gesture state persists between scenes.
		/// </summary>
		public static GameObject CreateTouchInputHandler() {
			GameObject go = new GameObject();

			DontDestroyOnLoad(go);
			go.name = "_InputHandler";
			go.AddComponent<InputHandler>();

			return go;
		}

		public void Update() {
			int touchCount = GetTouchCount();
			for (int i = 0; i < touchCount; i++) {
				TouchData data = GetTouchPoint(i);
				if (gestures.ContainsKey(data.id)) {
					gestures[data.id].UpdateData(data);
				} else {
					gestures.Add(data.id, new TouchGesture(data));
				}
			}

			// Ended ids are collected first and removed after the loop, because a Dictionary
			// cannot be modified while it is being enumerated.
			List<int> releasedTouches = new List<int>();
			foreach (TouchGesture gesture in gestures.Values) {
				if (gesture.onEnd) {
					releasedTouches.Add(gesture.id);
				}

				if (gesture.type != TouchGesture.GESTURE_TYPE.NONE) {
					// A DOWN gesture is reported only on its start frame, so holding still does
					// not repeat the event every frame.
					if (gesture.type == TouchGesture.GESTURE_TYPE.DOWN && gesture.onStart == false) {
						continue;
					}

					if (OnNewInput != null)
						OnNewInput(gesture.ToInputVO());
				}
			}
			for (int i = 0; i < releasedTouches.Count; i++) {
				gestures.Remove(releasedTouches[i]);
			}

			// Zoom
			if (gestures.Count == 2) {
				// Only gestures still alive after the removal pass count, so a finger lifting this
				// frame cancels the pinch.
				TouchGesture[] twoGestures = new TouchGesture[2];
				gestures.Values.CopyTo(twoGestures, 0);
				TouchGesture firstGesture = twoGestures[0];
				TouchGesture secondGesture = twoGestures[1];

				if (firstGesture.type == TouchGesture.GESTURE_TYPE.SWIPE && secondGesture.type == TouchGesture.GESTURE_TYPE.SWIPE) {
					// Touches moving towards each other
					float angle = Vector2.Angle(firstGesture.currentDelta, (secondGesture.position - firstGesture.position));
					// Under 30 degrees, the first finger is moving toward the second (pinch in),
					// so the sign is negated; above 150 it moves away (pinch out); between them no
					// zoom is raised.
					if (angle < 30) {
						InputVO zoomVo = new InputVO();
						zoomVo.type = InputVO.INPUT_TYPE.ZOOM;

						// Magnitude grows with finger speed, for example deltas of 20 and 20 give
						// 1 + 40/80 = 1.5.
						float zoomDelta = 1 + (firstGesture.currentDelta.magnitude + secondGesture.currentDelta.magnitude) / 80;
						Debug.Log(firstGesture.currentDelta.magnitude + " " + secondGesture.currentDelta.magnitude);
						zoomVo.zoomDelta = -zoomDelta;

						if (OnNewInput != null)
							OnNewInput(zoomVo);
					}
					else if(angle > 150) {
						InputVO zoomVo = new InputVO();
						zoomVo.type = InputVO.INPUT_TYPE.ZOOM;
						
						Debug.Log(firstGesture.currentDelta.magnitude + " " + secondGesture.currentDelta.magnitude);

						float zoomDelta = 1 + (firstGesture.currentDelta.magnitude + secondGesture.currentDelta.magnitude) / 80;
						zoomVo.zoomDelta = zoomDelta;
						
						if (OnNewInput != null)
							OnNewInput(zoomVo);

					}
				}

			}

			// Editor zoom support
			if(Config.isWebPlayer || Config.isEditorTest) {
				// The raw wheel axis is used as zoomDelta without the 1 + x/80 scaling, and any
				// non-zero value is reported.
				float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
				if (System.Math.Abs(scrollDelta) > 0) {
					InputVO zoomVo = new InputVO();
					zoomVo.type = InputVO.INPUT_TYPE.ZOOM;
					zoomVo.zoomDelta = scrollDelta;
					if (OnNewInput != null)
						OnNewInput(zoomVo);
				}
			}
		}

		private int GetTouchCount() {
			if (Config.isWebPlayer || Config.isEditorTest) {

				// The release frame still counts as one touch, so GetTouchPoint can deliver
				// TOUCH_UP and the gesture can end.
				if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
					return 1;

				return 0;
			}

			return Input.touchCount;
		}

		private TouchData GetTouchPoint(int touchIndex) {
			TouchData data = new TouchData();

			if (Config.isWebPlayer || Config.isEditorTest) {

				data.x = (int)Input.mousePosition.x;
				data.y = (int)Input.mousePosition.y;

				// The checks run in order and later ones win, so a press frame reports TOUCH_DOWN
				// and a release frame reports TOUCH_UP instead of TOUCH_MOVE.
				if (Input.GetMouseButton(0))
					data.touchState = TouchState.TOUCH_MOVE;

				if (Input.GetMouseButtonDown(0))
					data.touchState = TouchState.TOUCH_DOWN;

				if (Input.GetMouseButtonUp(0))
					data.touchState = TouchState.TOUCH_UP;

				// Milliseconds since the level loaded, truncated to uint.
				data.time = (uint)(Time.timeSinceLevelLoad * 1000);
				data.id = 1;
			} else {				

				Touch touch = Input.GetTouch(touchIndex);
				data.x = (int)touch.position.x;
				data.y = (int)touch.position.y;
				data.id = touch.fingerId;
				data.time = (uint)(Time.timeSinceLevelLoad * 1000);

				TouchState state = TouchState.TOUCH_NONE;
				switch (touch.phase) {
				case TouchPhase.Began :
					state = TouchState.TOUCH_DOWN;
					break;
				case TouchPhase.Moved :
				// A held but still finger counts as moving, so the gesture stays alive.
				case TouchPhase.Stationary :
					state = TouchState.TOUCH_MOVE;
					break;
				case TouchPhase.Ended :
				// A cancelled touch is reported as TOUCH_UP, which ends its gesture.
				case TouchPhase.Canceled :
					state = TouchState.TOUCH_UP;
					break;
				}
				data.touchState = state;
			}

			return data;
		}
	}
}

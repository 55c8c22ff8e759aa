/*
 * Moves a camera rig between two modes: travelling around a closed rail of points while facing a
 * look path, and roaming over one island area with drag and zoom. Update drives the rig each frame
 * by state: on RAIL a decaying force advances a 0 to 1 position along the rail, and on RESTRICTED
 * the rig eases toward an offset on the area plane scaled by zoom. TRANSISTION and FREE leave
 * movement to iTween tweens or outside code. The fly and change methods set TRANSISTION, reparent
 * the rig and start iTween moves whose completion calls SetState by name to reach the next state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using model;
using UnityEngine;
using model.vo;
using view.components.island;
using helpers;

public class CameraHolder : MonoBehaviour {
	public enum CAMERA_STATE
	{
		RAIL,
		FREE,
		RESTRICTED,
		TRANSISTION
	}
	
	/// <summary>
	/// Bounds for targetZoom: 1 keeps the rig on the rail or at the full roaming offset, while 0.15
	/// brings it 85% of the way in.
	/// </summary>
	private const float MIN_ZOOM = .15f;
	private const float MAX_ZOOM = 1;

	public Camera mainCamera;
	public delegate void CameraHolderEvent(Vector3 amount);
	public CAMERA_STATE state;

	[SerializeField] private List<GameObject> path = new List<GameObject>();
	[SerializeField] private List<GameObject> lookPath = new List<GameObject>();
	/// <summary>
	/// Closed paths: the last point repeats the first, so sampling at 0 and at 1 lands on the same
	/// spot and the rail loops.
	/// </summary>
	private Vector3[] navigationPath = new Vector3[0];
	private Vector3[] navigationLookPath = new Vector3[0];
	public float speed = 0.2f;
	private float drag = 4;
	
	/// <summary>
	/// World length of the rail, used to turn force into a percent step; it stays 0 with no rail
	/// points, which stops rail movement in Update.
	/// </summary>
	private float pathLength;
	private float force;
	private float currentPathPercent;
	
	private Rect rotationRect;
	private Rect rotationRectHitarea;
	private Vector2 lastPos;
	private bool resetOffset;
	
	[SerializeField] float targetZoom = 1f;
	private float zoomLevel = 1f;
	
	private Vector3 lookAtOffset = Vector3.zero;
	private Vector3 lookAtTarget = Vector3.zero;

	public event CameraHolderEvent OnDragOutArea;

	private IslandArea currentArea;
	
	public Vector3 _roamingPlaneOffset = Vector3.zero;

	public Vector3 roamingPlaneOffset
	{
		get { return _roamingPlaneOffset; }
		set { _roamingPlaneOffset = value; }
	}
	public Vector3 roamingZoomOffset = new Vector3(-240, 80, -10);
	/// <summary>
	/// Rig position in the area's local space. Example: zoom 0.5 and a zero plane offset give
	/// (-120, 40, -5).
	/// </summary>
	private Vector3 roamingPosition {
		get {
			return roamingPlaneOffset + roamingZoomOffset * zoomLevel;
		}
	}

	private Quaternion targetRotation {
		get {
			return Quaternion.LookRotation(currentArea.transform.TransformDirection(-roamingZoomOffset + new Vector3(50, 0, 0)));
		}
	}

	private float screenWidthCM = 20;

	private CharacterController controller;

	void Awake() {
		screenWidthCM = UIElementScaleByScreenSize.screenWidthCM;
		
		mainCamera = GetComponent<Camera>();
		if(mainCamera == null) {
			mainCamera = GetComponentInChildren<Camera>();
		}
		
		if(path.Count > 0) {
			// Appends the first point to close the loop before measuring its length.
			var pathPositions = path.Select(g => g.transform.position).ToList();
			pathPositions.Add(pathPositions[0]);
			navigationPath = pathPositions.ToArray();
			pathLength = iTween.PathLength(navigationPath);
		} else {
			navigationPath = new[] { Vector3.zero, Vector3.zero };
		}
		
		if(lookPath.Count > 0) {
			var pathPositions = lookPath.Select(g => g.transform.position).ToList();
			pathPositions.Add(pathPositions[0]);
			// Every entry is replaced by the position of the first look object's parent, so the
			// rail faces that one point.
			for(int i = 0; i < pathPositions.Count; i++) pathPositions[i] = this.lookPath[0].transform.parent.position;
			navigationLookPath = pathPositions.ToArray();
		} else {
			navigationLookPath = new[] { Vector3.zero, Vector3.zero };
		}

		controller = gameObject.AddComponent<CharacterController>();
		controller.height = 0;
		controller.radius = 10;
	}

	public void DoShrinkPath(Action<string> callback = null, string slotIdToZoomTo = null) {
		StartCoroutine(ShrinkPath(callback, slotIdToZoomTo));
	}
	
	System.Collections.IEnumerator ShrinkPath(Action<string> callback = null, string slotIdToZoomTo = null) {
		var waitTime = 2f;
		var duration = 8f;
		
		// A target slot gives a quicker shrink: a 0.5 s wait and 4 s of motion instead of 2 s and
		// 8 s.
		if(slotIdToZoomTo != null && slotIdToZoomTo != string.Empty)
		{
			waitTime = .5f;
			duration = 4f;
		}
		
		yield return new WaitForSeconds(waitTime);
				
		float time = 0;
		// Each node ends 25% of the way to its look point.
		float shrinkto = 0.75f;
		var origPath = navigationPath.ToArray();
		var destPath = navigationPath.ToArray();
		for(int i=0;i<destPath.Length;i++) {
			// Each node is pulled toward its matching look point: with 5 path points and 5 look
			// points node i uses look point i.
			int navpidx = (int)((float)i / destPath.Length * navigationLookPath.Length);
			destPath[i] = destPath[i] + (navigationLookPath[navpidx] -destPath[i])*(1-shrinkto);
		}

		while(time < duration)	{
			// Cosine ease from 0 to 1: time 0 gives (cos π + 1) / 2 = 0, and half the duration
			// gives 0.5. The rail is rewritten in place, so Update follows it while it shrinks.
			float factor = (Mathf.Cos(Mathf.PI + time / duration * Mathf.PI) + 1f) / 2f;
			for(int i=0;i<origPath.Length;i++) {
				navigationPath[i] = origPath[i] + (destPath[i] - origPath[i]) * factor;
			}

			time += Time.deltaTime;
			yield return null;	
		}
		
		// The callback gets the slot id as passed, which may be null or empty.
		if(callback != null)	{
			callback(slotIdToZoomTo);
		}
	}

	private void ShrinkPathDone() {
		Debug.Log("Shrink path done");
	}

	public void SetCameraPath(Vector3[] newPath) {
		// Closes an open path by appending its first point, and keeps an already closed path as it
		// is; at least one point is required. Example: A, B, C becomes A, B, C, A.
		if(newPath[0] != newPath[newPath.Length - 1]) {
			var fixedPath = new Vector3[newPath.Length + 1];
			newPath.CopyTo(fixedPath, 0);
			fixedPath[fixedPath.Length - 1] = fixedPath[0];
			newPath = fixedPath;
		}

		navigationPath = newPath;
		pathLength = iTween.PathLength(navigationPath);
	}
	
	public Vector3[] GetCameraPath() {
		// Drops the closing point, so the result can be passed back to SetCameraPath.
		return navigationPath.Take(navigationPath.Length - 1).ToArray();
	}
	
	public void SetCameraLookPath(Vector3[] newPath) {
		if(newPath[0] != newPath[newPath.Length - 1]) {
			var fixedPath = new Vector3[newPath.Length + 1];
			newPath.CopyTo(fixedPath, 0);
			fixedPath[fixedPath.Length - 1] = fixedPath[0];
			newPath = fixedPath;
		}

		navigationLookPath = newPath;
	}
	
	public Vector3[] GetCameraLookPath() {
		// Drops the closing point added by SetCameraLookPath, so passing the result back yields
		// the same path.
		return navigationLookPath.Take(navigationLookPath.Length - 1).ToArray();
	}

	public CameraPositionVO GetCameraPosition() {
		var cv = new CameraPositionVO();
		// A transition is stored as RESTRICTED, or as RAIL when flying back to the rail (no area),
		// so a restored camera never sits in TRANSISTION waiting for a tween that is not running.
		cv.state = state == CAMERA_STATE.TRANSISTION ? (currentArea != null ? CAMERA_STATE.RESTRICTED : CAMERA_STATE.RAIL) : state;
		cv.worldPosition = transform.position;
		cv.worldRotation = transform.rotation;
		cv.cameraWorldRotation = mainCamera.transform.rotation;
		cv.railPosition = currentPathPercent;
		cv.zoomLevel = zoomLevel;
		cv.roamingOffset = roamingPlaneOffset;
		cv.area = currentArea;

		if(currentArea != null)
			cv.areaId = currentArea.id;

		return cv;
	}

	public void SetCameraPosition(CameraPositionVO pos) {
			
		// The state is restored first because it decides the placement: off the rail the rig goes
		// to the roaming offset, on the rail to the stored percent.
		this.state = pos.state;
		this.currentPathPercent = pos.railPosition;
		this.roamingPlaneOffset = pos.roamingOffset;
		this.zoomLevel = this.targetZoom = pos.zoomLevel;
		
		if(this.state != CAMERA_STATE.RAIL) {
			transform.localPosition = roamingPosition;
		} else {
			transform.position = iTween.PointOnPath(navigationPath, currentPathPercent);
		}

		if(this.state == CAMERA_STATE.RESTRICTED) {
			mainCamera.transform.rotation = pos.cameraWorldRotation;
			transform.position = pos.worldPosition;
			transform.rotation = pos.worldRotation;

			// With zero time this snaps at once: it reparents the rig under pos.area, which must
			// not be null here, sets the local pose and camera rotation, and ends in RESTRICTED.
			FlyToArea(pos.area, 0);
		}
		
	}

	void Update() {

		// TRANSISTION and FREE have no case, so tweens or outside code move the rig undisturbed.
		switch(state) {
			case CAMERA_STATE.RAIL:
				if(pathLength > 0) {
					float multiplier = 1.5f;
					// Step per frame = speed / pathLength × force × 450. Example: speed 0.2,
					// length 1000 and force 1 give 0.09 of the loop.
					currentPathPercent += (speed / pathLength) * (force * multiplier * 300);
					// C# % keeps the sign, so -0.2 stays -0.2 and the loop below adds 1 to reach
					// 0.8.
					currentPathPercent %= 1;
					while(currentPathPercent < 0) currentPathPercent++;
					// Force decays by frame time times drag: at 60 fps, about 6.7% per frame.
					force = force * (1 - Time.deltaTime * drag);

					if(navigationPath.Length > 0) {
						zoomLevel += ((targetZoom) - zoomLevel) * Mathf.Clamp01(Time.deltaTime * 6f);
						// Zoom 1 sits on the rail; zoom 0.15 sits 85% of the way toward the look
						// point.
						transform.position = Vector3.Lerp(iTween.PointOnPath(navigationPath, currentPathPercent),iTween.PointOnPath(navigationLookPath, currentPathPercent),1-zoomLevel);

						Vector3 lookAtPos = iTween.PointOnPath(navigationLookPath, currentPathPercent);
						// A zero lookAtTarget means none, so the offset eases back to zero.
						if(lookAtTarget != Vector3.zero) {
							lookAtOffset = Vector3.Lerp(lookAtOffset, lookAtTarget - lookAtPos, 2f * Time.deltaTime); 
						} else {
							lookAtOffset = Vector3.Lerp(lookAtOffset, lookAtTarget, 2f * Time.deltaTime); 
						}

						mainCamera.gameObject.transform.LookAt(lookAtPos + lookAtOffset);
					}
				}
				break;
			case CAMERA_STATE.RESTRICTED:
				// Zoom closes a sixth of the gap each frame, and position closes 30%.
				zoomLevel += ((targetZoom) - zoomLevel) / 6f;
				transform.localPosition = Vector3.Lerp(transform.localPosition, roamingPosition, .3f);
				break;
		}
	}

	void SetState(CAMERA_STATE state) {
		this.state = state;
	}

	public void MoveBy(Vector2 pos, Vector2 delta) {
		if(state == CAMERA_STATE.RESTRICTED) {
			// Projects the touch point and the moved point onto a horizontal plane at the height
			// of the area collider's center; if either ray misses, nothing moves. The offset moves
			// by start minus end, so the ground under the finger follows it.
			var plane = new Plane(Vector3.up, new Vector3(0, currentArea.GetComponent<Collider>().bounds.center.y, 0));
			var posRay = Camera.main.ScreenPointToRay(pos);
			float posHit;
			
			var newPosRay = Camera.main.ScreenPointToRay(pos + delta);
			float newPosHit;
			
			if(plane.Raycast(posRay, out posHit)
				&& plane.Raycast(newPosRay, out newPosHit)){
				var posInArea = currentArea.transform.InverseTransformPoint(posRay.GetPoint(posHit));
				var newPosInArea = currentArea.transform.InverseTransformPoint(newPosRay.GetPoint(newPosHit));
				var areaDragAmount = (posInArea - newPosInArea);
				roamingPlaneOffset += areaDragAmount;
				// outcome is how far RestrictPosition pushed the offset back, and is zero when the
				// drag stayed inside.
				var clampedPos = currentArea.RestrictPosition(roamingPlaneOffset);
				var outcome = clampedPos - roamingPlaneOffset;
				this.roamingPlaneOffset = clampedPos;
				CheckForLeaveArea(outcome);
			}
		}
	}

	private Vector3 dragBeyondArea = Vector3.zero;

	void CheckForLeaveArea(Vector3 drag) {
		// Overshoot accumulates while each push stays within 15° of the running total and is then
		// averaged halfway toward the latest push; a turn of 15° or more resets it and fires no
		// event.
		if(dragBeyondArea == Vector3.zero || Vector3.Angle(drag, dragBeyondArea) < 15f) {
			dragBeyondArea += drag;
			dragBeyondArea = Vector3.Lerp(dragBeyondArea, drag, .5f);
			if(state != CAMERA_STATE.TRANSISTION && OnDragOutArea != null) {
				// outcome points back into the area, so it is negated to give the outward drag in
				// world space. No event fires while a transition runs.
				OnDragOutArea(currentArea.transform.TransformDirection(-dragBeyondArea));
			}
		}else{
			dragBeyondArea = Vector3.zero;
		}
	}

	/// <summary>
	/// Needs currentArea. It only sets targets: Update in RESTRICTED eases the rig there and zooms
	/// in to the minimum.
	/// </summary>
	public void MoveToAreaPos(Vector3 worldpos) {
		var localPos = currentArea.transform.InverseTransformPoint(worldpos);
		roamingPlaneOffset = new Vector3(localPos.x - 50, localPos.y + 20, localPos.z);
		targetZoom = MIN_ZOOM;

	}
	public void FlyToAreaPos(Vector3 worldpos, float delay, float time) {
		state = CAMERA_STATE.TRANSISTION;
		var localPos = currentArea.transform.InverseTransformPoint(worldpos);
		roamingPlaneOffset = localPos;
		zoomLevel = targetZoom = .8f;
		
		// When the move finishes, iTween calls SetState by name with RESTRICTED; until then Update
		// leaves the rig to the tween.
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", roamingPosition, 
			"islocal", true,
			"time", time, 
			"delay", delay,
			"oncompletetarget", gameObject,
			"oncomplete", "SetState",
			"oncompleteparams", CAMERA_STATE.RESTRICTED)
		);
	}
	
	public void SetRailPos(float percent) {
		currentPathPercent = percent;
	}
	public float GetRailPos() {
		return currentPathPercent;
	}
	
	public void DebugSpin() {
		MoveAlongRail(140);
	}

	public void MoveAlongRail(float force) {
		this.force += force;
	}

	public void Brake() {
		this.force = this.force / 2;
	}
	
	public void SetFree() {
		this.state = CAMERA_STATE.FREE;
	}
	public void FlyToRail() {
		// Resets zoom at once, then flies for one second with no delay.
		this.targetZoom = zoomLevel = 1;
		FlyToRail(1, 0);
	}
	public void FlyToRail(float time, float delay) {
		state  = CAMERA_STATE.TRANSISTION;
		// Joins the rail at its closest point, so the rig does not jump along it.
		currentPathPercent = helpers.PathHelper.GetClosestPercentageOnPath(transform.position, navigationPath);
		if(currentArea != null)
			transform.parent = currentArea.transform.parent;
		
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", iTween.PointOnPath(navigationPath, currentPathPercent), 
			"time", time,
			"delay", delay,
			"oncompletetarget", gameObject,
			"oncomplete", "SetState",
			"oncompleteparams", CAMERA_STATE.RAIL)
		);

		// Camera rotation facing from the rail point to the matching look point.
		var toRot = Quaternion.LookRotation (iTween.PointOnPath (navigationLookPath, currentPathPercent) - iTween.PointOnPath (navigationPath, currentPathPercent)).eulerAngles;

		iTween.RotateTo (mainCamera.gameObject, iTween.Hash (
			"rotation", toRot, 
			"time", time, 
			"delay", delay
		)
		);
		
		currentArea = null;
	}

	public void ChangeToArea (IslandArea area, Vector3 pos)
	{
		currentArea = area;
		state = CAMERA_STATE.TRANSISTION;
		// The target is clamped into the area and kept in its local space, as roamingPosition
		// expects.
		roamingPlaneOffset = area.RestrictPosition(area.transform.InverseTransformPoint(pos));
		transform.parent = area.transform;
		
		var toRot = Quaternion.LookRotation(currentArea.transform.TransformDirection(-roamingZoomOffset)).eulerAngles;
		
		float time = 1;
		// time is fixed at 1 here, so the tweened branch runs.
		if(time == 0) {
			transform.localPosition = roamingPosition;
			transform.localRotation = Quaternion.identity;
			mainCamera.transform.rotation = Quaternion.Euler(toRot);
			SetState(CAMERA_STATE.RESTRICTED);
		} else {
			var islandPos = area.transform.TransformPoint(roamingPosition);
			var startPos = transform.position;
			var camPath = islandPos - startPos;
			
			var right = Quaternion.Euler(0,90,0) * camPath;
			right = right.normalized;
			
			iTween.MoveTo(gameObject, iTween.Hash(
				"position", roamingPosition, 
				"islocal", true,
				"time", time, 
				"oncompletetarget", gameObject,
				"oncomplete", "SetState",
				"oncompleteparams", CAMERA_STATE.RESTRICTED)
			);

			iTween.RotateTo(gameObject, iTween.Hash(
				"rotation", Vector3.zero, 
				"islocal", true,
				"time", time)
			);
			
			iTween.RotateTo (mainCamera.gameObject, iTween.Hash (
				"rotation", toRot, 
				"time", time)
			);
		}
	}

	void UpdateCameraLookAt() {
		var originalRot = mainCamera.transform.rotation;
		mainCamera.transform.LookAt(currentArea.transform.TransformPoint(roamingPlaneOffset));
		mainCamera.transform.rotation = Quaternion.Lerp(originalRot, mainCamera.transform.rotation, 0.2f); 
	}

	public void FlyToArea (IslandArea area, Vector3 pos)
	{
		// Asking for the current area returns early and leaves offset and zoom unchanged.
		if(area == currentArea)
			return;

		SetZoomLevel(.8f);

		roamingPlaneOffset = area.RestrictPosition(area.transform.InverseTransformPoint(pos));
		
		// Clears overshoot from the previous area so that an old drag cannot fire OnDragOutArea in
		// the new one.
		dragBeyondArea = Vector3.zero;

		FlyToArea(area, 1);
	}
	
	void FlyToArea (IslandArea area, float time)
	{
		currentArea = area;
		state = CAMERA_STATE.TRANSISTION;
		transform.parent = area.transform;

		var toRot = Quaternion.LookRotation(currentArea.transform.TransformDirection(-roamingZoomOffset)).eulerAngles;
		
		if(time == 0) {
			transform.localPosition = roamingPosition;
			transform.localRotation = Quaternion.identity;
			mainCamera.transform.rotation = Quaternion.Euler(toRot);
			SetState(CAMERA_STATE.RESTRICTED);
		} else {

			iTween.MoveTo(gameObject, iTween.Hash(
				"position", roamingPosition, 
				"islocal", true,
				"time", time, 
				"oncompletetarget", gameObject,
				"oncomplete", "SetState",
				"oncompleteparams", CAMERA_STATE.RESTRICTED)
			);
			
			iTween.RotateTo(gameObject, iTween.Hash(
				"rotation", Vector3.zero, 
				"islocal", true,
				"time", time)
			);
			
			iTween.RotateTo (mainCamera.gameObject, iTween.Hash (
				"rotation", toRot, 
				"time", time)
			);
		}
	}
	
	public void AdjustZoom(float force) {
		// Positive force zooms in. Example: a target of 0.5 minus 0.4 would be 0.1, which is
		// clamped to 0.15.
		targetZoom = Mathf.Clamp(targetZoom - force, MIN_ZOOM, MAX_ZOOM);
	}
	
	public void AdjustZoomAbsolute(float units) {
		// Turns world units into a zoom fraction by the distance from the first rail point to the
		// first look point: 50 units with the points 200 apart lower targetZoom by 0.25.
		float r = (navigationPath[0] - navigationLookPath[0]).magnitude;
		targetZoom = Mathf.Clamp(targetZoom - (units/r), MIN_ZOOM, MAX_ZOOM);
	}
	
	public float GetZoomLevel() {
		return zoomLevel;
	}
	
	public void SetZoomLevel(float zoom) {
		targetZoom = zoomLevel = zoom;
	}

	public void LookAt(Vector3 lookAt) {
		// Pass Vector3.zero to clear the target, since Update treats zero as none.
		lookAtTarget = lookAt;
	}

	public void ResetOffset() {
		resetOffset = true;
	}
}

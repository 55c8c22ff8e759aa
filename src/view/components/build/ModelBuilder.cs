/*
 * Runs an interactive scene where the player assembles a model from brick groups scattered around
 * it, with a translucent ghost copy of the finished model as a guide. Build lays out the model
 * from its build data, records each group's assembled position, scatters the active groups and
 * fills the groups and shadowGroups dictionaries, which share the same module ids. HandleInput
 * takes every input event. A press or click assembles a multi-brick group, a drag moves an
 * assembled or single-brick group and snaps it into a matching slot once its dependencies are
 * placed, and a drag on empty space spins the camera along its rail. When every group is placed,
 * CheckBuildDone raises OnBuildComplete and Update starts panning the camera. Build relies on the
 * cameraHolder that InitializeScene looks up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using render;
using model.vo;
using model.vo.legomodel;
using Scene.view.effects;
using view.components.sound;

namespace view.components.build
{
	/// <summary>
	/// Scene root for building. The one live instance is published through the static instance
	/// field, which Awake sets and OnDestroy clears.
	/// </summary>
	public class ModelBuilder : StandardScene, ISceneRoot
	{
		public delegate void EventHandler();

		public static ModelBuilder instance = null;

		/// <summary>
		/// Raised by CheckBuildDone each time it finds every group placed. The null check covers
		/// the case with no subscribers.
		/// </summary>
		public event EventHandler OnBuildComplete;

		void OnDestroy()
		{
			ModelBuilder.instance = null;
		}

		/// <summary>
		/// Applied to every ghost renderer, and restored when a ghost slot stops being highlighted.
		/// </summary>
		[SerializeField] Color32 ghostMaterialColor = new Color32( 65, 87, 116, 128 );
		[SerializeField] Color32 ghostMaterialColorSelectedBricks = new Color32(255, 255, 255, 255);
		/// <summary>
		/// ghostMaterial is given to ghost renderers and put back when a placed group is pulled out
		/// again. ghostMaterialClear replaces it on a group's ghost once that group snaps in.
		/// </summary>
		[SerializeField] private Material ghostMaterial;
		[SerializeField] private Material ghostMaterialClear;
		
		/// <summary>
		/// These planes display the render textures of the two ghost cameras. InitializeScene wires
		/// them up.
		/// </summary>
		[SerializeField] private Transform renderTargetPlane;
		[SerializeField] private Transform renderTargetPlaneTargetObj;
		[SerializeField] private GhostModelCamera cameraGhost;
		[SerializeField] private GhostModelCamera cameraGhostSel;
		/// <summary>
		/// When Main is not initialized, Awake overwrites this with a stored preference, if one
		/// exists, and copies it into Config.DEBUG_MODEL.
		/// </summary>
		[SerializeField] string debugModel = string.Empty;
		private RenderTexture rtShapes;
		private RenderTexture rtSelectedShape;

		/// <summary>
		/// Set only when Main is not initialized. It keeps Init from running and makes
		/// InitializeScene return early.
		/// </summary>
		private bool waitForModelSelect;

		public void Awake()
		{
			ModelBuilder.instance = this;

			// Check the debug model.
			if( !Main.INITIALIZED )
			{
                if (PlayerPrefs.HasKey("LastConfigModel"))
                {
                    this.debugModel = PlayerPrefs.GetString("LastConfigModel");
                    // Deleting the key right after reading it means the stored model applies to
                    // one launch only.
                    PlayerPrefs.DeleteKey("LastConfigModel");
                }

                Config.DEBUG_MODEL = this.debugModel;

				this.waitForModelSelect = true;
			}

			// Init the scene.
			if( !this.waitForModelSelect )
			{
				this.Init();
			}
		}

		/// <summary>
		/// Does nothing while a model selection is pending. Otherwise it finds the camera holder
		/// and routes each ghost camera's target texture onto its plane.
		/// </summary>
		public override void InitializeScene()
		{
			if( this.waitForModelSelect )
				return;

			this.lastDrag = Time.timeSinceLevelLoad;
			this.cameraHolder = this.GetComponentInChildren<CameraHolder>();

			this.cameraHolder.speed = 0.0015f;

			Camera cam = this.cameraGhost.GetComponent<Camera>();
			Camera cam2 = this.cameraGhostSel.GetComponent<Camera>();

			this.rtShapes = cam.targetTexture;
			this.rtSelectedShape = cam2.targetTexture;

			Material planeMat = this.renderTargetPlane.GetComponent<MeshRenderer>().sharedMaterial;
			// A render queue of -1 makes the material use its shader's own queue.
			planeMat.renderQueue = -1;
			planeMat.SetTexture(0, this.rtShapes);

			// The second plane uses .material, which is a per-renderer instance. That instance is
			// then assigned back as sharedMaterial, so the plane keeps this edited copy. The first
			// plane edits its shared material directly.
			Material planeMat2 = this.renderTargetPlaneTargetObj.GetComponent<MeshRenderer>().material;
			planeMat2.renderQueue = -1;
			planeMat2.SetTexture(0, this.rtSelectedShape);
			this.renderTargetPlaneTargetObj.GetComponent<MeshRenderer>().sharedMaterial = planeMat2;
		}

		/// <summary>
		/// Keyed by module id. HandleInput, CheckDependencies and AdjustCameraZoom index it
		/// directly, so every id they use must be present.
		/// </summary>
		private Dictionary<string, BrickGroup> groups = new Dictionary<string, BrickGroup>(); 

		/// <summary>
		/// Holds the ghost-copy groups under the same ids as groups. HighlightShadow and the
		/// placement code throw if an id is missing.
		/// </summary>
		private Dictionary<string, BrickGroup> shadowGroups = new Dictionary<string, BrickGroup>();

		private LegoModelVO model;

		private Brick[] bricks;

		private GameObject mainModel;

		/// <summary>
		/// Both start as empty bounds at the origin, so after Encapsulate they always include the
		/// origin. mainCompleteBounds covers the groups before they are scattered. mainBuildBounds
		/// covers them after scattering.
		/// </summary>
		private Bounds mainCompleteBounds;
		private Bounds mainBuildBounds;

		private GameObject shadow;

		/// <summary>
		/// The group currently held. Null means HandleInput treats drags as camera spins.
		/// </summary>
		private BrickGroup dragTarget;
		/// <summary>
		/// A horizontal plane through the first touch point, with dragOffset keeping the grab point
		/// under the finger.
		/// </summary>
		private Plane dragPlane;
		private Vector3 dragOffset;

		private float lastDrag;
		/// <summary>
		/// A quarter inch of screen in pixels. For example, at 160 dpi this is 40 px: a snap needs
		/// the piece within 40 px of a slot, and a released piece closer than 60 px to a slot is
		/// sent back.
		/// </summary>
		private float Get2DHitDistance()
		{
			return TouchGesture.dpi / 4.0f;
		}
		
		private float timeSinceLastDrag
		{
			get
			{
				return Time.timeSinceLevelLoad - this.lastDrag;
			}
		}
		
		private void ResetLastDragTime()
		{
			this.lastDrag = Time.timeSinceLevelLoad;
		}

		private CameraHolder cameraHolder;

		private bool panCamera = false;

		private Vector2 lastPos;

		/// <summary>
		/// Becomes true in CheckBuildDone. It stops Update from refreshing lastDrag.
		/// </summary>
		private bool buildComplete = false;

		private bool isMovingCamera = false;

		/// <summary>
		/// Steps run in this order: track the press, zoom, pick or assemble groups, spin the camera
		/// if nothing is held, move the held group and try to snap it, then handle release. Zoom
		/// sets onUp, which forces the release step in the same call.
		/// </summary>
		public void HandleInput(InputVO input)
		{
			if( input.onDown )
			{
				this.isDown = true;
			}
			else if( input.onUp )
			{
				this.isDown = false;
			}

			// completedTime only grows while panCamera is true. After about one second of panning
			// once the build is complete, the next input stops the pan.
			if (this.completedTime < 0 || this.completedTime > 1)
			{
				this.panCamera = false;
			}

			if (input.type == InputVO.INPUT_TYPE.ZOOM && this.cameraHolder.state == CameraHolder.CAMERA_STATE.RAIL)
			{
				this.cameraHolder.AdjustZoom (input.zoomDelta / 20.0f);
				input.onUp = true; // Force stop picking up and moving a piece.
			}

			// Only colliders carrying a BrickGroup are returned, nearest to the touch on screen
			// first. Groups already placed are then filtered out.
			List<RaycastHit> hits = GetGroupsHitAt(input.posititon);

			if( hits.Count > 0 )
			{
				IEnumerable<RaycastHit> hitsNotInPlace = from g in hits where g.collider.gameObject.GetComponent<BrickGroup>().isPlacedCorrect == false select g;
				if( hitsNotInPlace.Count() > 0 )
				{
					switch( input.type )
					{
						case global::model.vo.InputVO.INPUT_TYPE.CLICK:
						{
							// Only the first unassembled multi-brick group under a click is
							// assembled. The subscription rebuilds its box collider when the
							// bricks report they are in place.
							IEnumerable<BrickGroup> groups = from g in hitsNotInPlace select g.collider.gameObject.GetComponent<BrickGroup>();
							IEnumerable<BrickGroup> movableGroups = from g in groups where g.isAssembled == false select g;

							if( movableGroups.Count() > 0 )
							{
								BrickGroup bg = movableGroups.First();
								if( bg.isAssembled == false && bg.singleBrick == false )
								{
									bg.OnBricksPlacedCorrect += HandleOnBricksPlacedCorrect;
									bg.PlaceBricksCorrect();

									ResetLastDragTime();
								}
							}
						}
							break;
						case global::model.vo.InputVO.INPUT_TYPE.DRAG:
						case global::model.vo.InputVO.INPUT_TYPE.HOLD:
						{
							// Uses the hit nearest on screen to the touch. That group is assembled
							// on press if needed, and picked up if it is already assembled or is a
							// single brick.
							RaycastHit hit = hitsNotInPlace.First();
							BrickGroup group = hit.collider.gameObject.GetComponent<BrickGroup>();
							if( input.onDown && 
							    group.isAssembled == false && 
							    group.singleBrick == false )
							{
								group.OnBricksPlacedCorrect += HandleOnBricksPlacedCorrect;
								group.PlaceBricksCorrect();

								ResetLastDragTime();
							}

							if( input.onDown && dragTarget == null && group.dragable)
							{
								if( group.isAssembled || group.singleBrick)
								{
									this.dragTarget = group;
                                    iTween.Stop (this.dragTarget.gameObject);
                                    // Tweens are stopped and the group is snapped to its rest
                                    // position before the offset is measured, so a group caught
                                    // mid-shake does not jump when moved.
                                    this.dragTarget.transform.position = group.lastPlacedPos;
									this.dragOffset = this.dragTarget.transform.position - hit.point;
									this.dragPlane = new Plane (Vector3.up, hit.point);

									// Lights the group's own ghost slot only when every module it
									// depends on is placed.
									if( CheckDependencies(group.id) )
									{
										this.HighlightShadow(group.id, true);
									}
								}
							}
						}
							break;
					}
				}
			}

			if( dragTarget == null )
			{
				switch( input.type )
				{
					case global::model.vo.InputVO.INPUT_TYPE.CLICK:
					break;
					case global::model.vo.InputVO.INPUT_TYPE.DRAG:
					{
						// A camera spin starts only with a press that grabbed no group. It lasts
						// until the release step clears isMovingCamera.
						if (input.onDown)
						{
							this.isMovingCamera = true;
						}
						if (this.isMovingCamera == true)
						{
							// Small horizontal movement brakes the rail instead of spinning.
							if (Mathf.Abs(input.delta.x) < 0.2f)
							{
								this.cameraHolder.Brake();
							}
							else
							{
								Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
								// The speed is the size of the relative movement. Its sign comes
								// from isClockwise, tested around the screen centre, so circular
								// swipes around the centre spin one way or the other.
								this.dragSpinSpeed = input.relativeDelta.magnitude * (this.isClockwise(center, input.posititon, (input.posititon + input.delta)) ? -1 : 1);
								float speedFactor = 100f;
								this.cameraHolder.MoveAlongRail(this.dragSpinSpeed * speedFactor);
							}
						}
					}
					break;
				}
			}

			if( dragTarget != null )
			{
                ResetLastDragTime();

                // The plane hit uses Camera.main, but the final position uses the camera holder's
                // camera.
                Ray ray = Camera.main.ScreenPointToRay( input.posititon );
				float distance;
				if( this.dragPlane.Raycast( ray, out distance ) )
				{
					BrickGroup dragGroup = dragTarget;

					// Candidate slots are the shared similar ids that are neither placed nor
					// locked. The dragged group's own id is included, because Build puts every id
					// into its own list.
					List<BrickGroup> dragGroups = dragGroup.dragable ? (from id in dragGroup.similarGroupIds select this.groups[id] into g where g.isPlacedCorrect == false && g.locked == false select g).ToList() : null;
                    if( dragGroup.dragable )
					{
						foreach( BrickGroup drag in dragGroups )
						{
							float dist = Vector3.Distance(this.cameraHolder.GetComponent<Camera>().transform.position, drag.startPosition);
							// Keeps the piece at least 5 units nearer than any candidate slot
							// along the ray. For example, a plane hit at 60 with a slot 50 away
							// gives 45.
							distance = Mathf.Min( dist - 5.0f, distance );
						}
					}

					this.dragTarget.transform.position = this.cameraHolder.GetComponent<Camera>().ScreenPointToRay(input.posititon).GetPoint(distance) + this.dragOffset;

					// Stops the piece from going below the ground plane at y = 0.
					if (this.dragTarget.transform.position.y < 0)
					{
						Vector3 newPos = this.dragTarget.transform.position;
						newPos.y = 0f;
						this.dragTarget.transform.position = newPos;
					}


					if (dragGroup.dragable)
					{
						string idOfRemovedSimilarGroup = string.Empty;
						foreach( BrickGroup drag in dragGroups )
						{
							Vector3 startPos = drag.startPosition;
							// A candidate is hit when its slot and the piece lie within
							// Get2DHitDistance pixels on screen, or when the slot is flagged
							// debugSnappedIntoPlace.
							if( drag.debugSnappedIntoPlace || Vector2.Distance(this.cameraHolder.GetComponent<Camera>().WorldToScreenPoint(startPos), this.cameraHolder.GetComponent<Camera>().WorldToScreenPoint(this.dragTarget.transform.position)) < this.Get2DHitDistance() )
							{
								if( CheckDependencies(drag.id) )
								{
									idOfRemovedSimilarGroup = drag.id;

									// For an interchangeable slot, the held object is moved to the
									// other group's spot and its bricks copy that group's brick
									// poses, matched by the sort order of designId + materialId.
									// Control then passes to the other group, so the slot's own
									// object is what snaps in. The loop indexes dragBricks with
									// the target's count, so both lists need matching bricks.
									if( drag.id != dragGroup.id )
									{
										Vector3 dragPosition = this.dragTarget.transform.position;

										this.dragTarget.transform.position = drag.gameObject.transform.position;

										List<Brick> targetBricks = (from b in dragGroup.brickChildren orderby b.brickdata.designId + b.brickdata.materialId select b).ToList();
										List<Brick> dragBricks = (from b in drag.brickChildren orderby b.brickdata.designId + b.brickdata.materialId select b).ToList();

										for( int i=0; i < targetBricks.Count(); i++ )
										{
											targetBricks[i].transform.localPosition = dragBricks[i].isAtStartpos ? dragBricks[i].startPosition : dragBricks[i].transform.localPosition;
											targetBricks[i].transform.localRotation = dragBricks[i].isAtStartpos ? dragBricks[i].startRotation : dragBricks[i].transform.localRotation;
											targetBricks[i].isAtStartpos = dragBricks[i].isAtStartpos;
										}

										drag.CreateCombinedCopy(0f); // Create combined copy localy for the newly added brick.
										dragGroup.CreateCombinedCopy(0f);
										this.AddBoxCollider(this.dragTarget.gameObject);
										
										this.dragTarget = drag;
										this.dragTarget.transform.position = dragPosition;
										// The object left behind takes over the slot group's
										// scatter state, so it can still be picked up from there.
										dragGroup.dragable = drag.dragable;
										dragGroup.lastPlacedPos = drag.lastPlacedPos;
										dragGroup = drag;
									}

									if (dragGroup.singleBrick)
									{
										dragGroup.PlaceBricksCorrectLinear();
									}

									// only if is two brick group so we can skip to setting the brick and this affects parent animation
									if (!dragGroup.singleBrick)
									{
										// Multi-brick groups drop any running tweens and their
										// rotation, so the snap animation below starts from a
										// clean state.
										iTween[] iTweens = dragGroup.gameObject.GetComponents<iTween>();
										foreach (iTween tween in iTweens)
										{
											Object.Destroy(tween);
										}
										dragGroup.transform.rotation = Quaternion.identity;
									}
									
									// A two-stage snap. The piece rises 0.3 above the slot in 0.1
									// s, then drops into place after a 0.12 s delay.
									iTween.MoveTo(this.dragTarget.gameObject, iTween.Hash("position", dragGroup.startPosition + (new Vector3(0, 0.3f, 0)), "time", 0.1f, "easetype", iTween.EaseType.easeOutQuad) );
									iTween.MoveTo(this.dragTarget.gameObject, iTween.Hash("position", dragGroup.startPosition, "delay", 0.12f, "time", 0.1f, "easetype", iTween.EaseType.linear) );
									// dragable set to false here also triggers the release step at
									// the end of this call, which clears dragTarget.
									dragGroup.dragable = false;
									dragGroup.isPlacedCorrect = true;
									MeshRenderer[] shadowRenderers = this.shadowGroups[dragGroup.id].gameObject.GetComponentsInChildren<MeshRenderer>();
									foreach( MeshRenderer sr in shadowRenderers )
									{
										sr.sharedMaterial = this.ghostMaterialClear;
									}

									if (!dragGroup.singleBrick)
									{
										// The bricks settle with the same 0.12 s delay as the
										// drop.
										dragGroup.PlaceBricksCorrect (0, 0, 0, 0.12f);
										dragGroup.CreateCombinedCopy(1f); // Create combined copy globaly.
									}

									this.CheckBuildDone();
									// Stops at the first slot that accepts the piece.
									break;
								}
							}
							else
							{
								// Runs once for each candidate slot out of range. It marks the
								// held group unplaced, shows its ghost again and relights the
								// ghost of every similar slot whose dependencies are met.
								dragGroup.dragable = true; // Not in place so reset to dragable - this happens when an item that previously was in place gets removed.
								dragGroup.isPlacedCorrect = false;
								this.shadowGroups[dragGroup.id].gameObject.SetActive(true);
								MeshRenderer[] shadowRenderers = this.shadowGroups[dragGroup.id].gameObject.GetComponentsInChildren<MeshRenderer>();
								foreach( MeshRenderer sr in shadowRenderers )
								{
									sr.sharedMaterial = this.ghostMaterial;
								}
								foreach( string key in dragGroup.similarGroupIds )
								{
									this.HighlightShadow(key, CheckDependencies(key));
								}
							}
						}
						// Build gives one shared list instance to every group in the set, so
						// removing the filled id here affects them all.
						if( idOfRemovedSimilarGroup != string.Empty )
						{
							// This group was added onto so we need to remove all other similarids.
							foreach (BrickGroup drag in dragGroups)
							{
								this.HighlightShadow(drag.id, false);
								drag.similarGroupIds.Remove(idOfRemovedSimilarGroup);
							}
						}
					}
				}
				// The ghost model is visible only while a group is held.
				ShowGhostModel(true);
			}
			
			// When an item is picked up and has no sims set it back down.
			if( input.onUp || ((this.dragTarget != null) && !this.dragTarget.GetComponent<BrickGroup>().dragable) )
			{
				if( this.dragTarget != null )
				{
					BrickGroup dragGroup = this.dragTarget.GetComponent<BrickGroup>();

					HighlightShadow(dragGroup.id, false);
					foreach( string key in dragGroup.similarGroupIds )
					{
						this.HighlightShadow(key, false);
					}

					// Bounds are flattened to y = 0 before the tests below, so only the ground
					// footprint matters. A group is sent back to its previous rest position when
					// it is outside the build area, overlapping the finished model, or within 1.5
					// times the snap distance of a slot.
					if (dragGroup.isPlacedCorrect == false)
					{
						List<BrickGroup> dragGroups = (from id in dragGroup.similarGroupIds select this.groups[id]).ToList();

						float smallestDistance = float.MaxValue;
						foreach( BrickGroup drag in dragGroups )
						{
							smallestDistance = Mathf.Min( smallestDistance, Vector2.Distance(this.cameraHolder.GetComponent<Camera>().WorldToScreenPoint(drag.startPosition), this.cameraHolder.GetComponent<Camera>().WorldToScreenPoint(this.dragTarget.transform.position)) );
						}

						Bounds dragBounds = dragGroup.GetComponent<Collider>().bounds;
						Bounds dragBounds2D = dragGroup.bounds;
						Vector3 center = dragBounds.center;
						center.y = 0;
						dragBounds.center = center;
						center = dragBounds2D.center;
						center.y = 0f;
						dragBounds2D.center = center;

						if ( (!this.mainBuildBounds.Intersects(dragBounds2D)) || this.mainCompleteBounds.Intersects(dragBounds) || smallestDistance < this.Get2DHitDistance() * 1.5f)
						{
							this.StartCoroutine(this.ShakeModelAndMoveBack(dragGroup));
						}
						else
						{

							// A coroutine runs up to its first yield before StartCoroutine
							// returns. The new lastPlacedPos is therefore set before the
							// coroutine's move reads it, and the group shakes and then settles
							// where it was dropped.
							Vector3 nPos = dragGroup.transform.position;
							nPos.y = 0f;
							this.StartCoroutine(this.ShakeModelAndMoveBack(dragGroup));
							dragGroup.lastPlacedPos = nPos;
						}
					}
					else
					{
						// A successful placement reframes the camera.
						AdjustCameraZoom();
					}
				}
				
				this.dragTarget = null;
				ShowGhostModel (false);
				this.isMovingCamera = false;
			}
		}
		
		/// <summary>
		/// Measures a view edge at depth 40. For example, a 60° field of view gives a height of 2 ×
		/// 40 × tan 30° ≈ 46.2, and at aspect 1.5 a width of about 69.3. It then finds the group
		/// whose direction makes the smallest absolute cosine with the camera's forward axis, the
		/// one furthest off-axis. The zoom is changed by how far that group lies outside half the
		/// view width, measured 20 units in front of its point on the forward line.
		/// </summary>
		private void AdjustCameraZoom()
		{
			Camera cam = this.cameraHolder.GetComponent<Camera>();

			float depth = 40;

			//Depth  = how far away do you want the camera to be from object in real distance

			float height = 2.0f * depth * Mathf.Tan (this.cameraHolder.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad);
			float width = this.cameraHolder.GetComponent<Camera>().aspect * height;
			
			// forward × up gives a sideways axis. The centre point sits half a width along that
			// axis, at depth 40.
			Vector3 cNorm = Vector3.Cross (this.cameraHolder.GetComponent<Camera>().transform.forward, this.cameraHolder.GetComponent<Camera>().transform.up);
			Vector3 center = this.cameraHolder.GetComponent<Camera>().transform.position + this.cameraHolder.GetComponent<Camera>().transform.forward * depth + cNorm * width * 0.5f;

			float maxRightSideCosine = Vector3.Dot(this.cameraHolder.GetComponent<Camera>().transform.forward, (center - this.cameraHolder.GetComponent<Camera>().transform.position).normalized);

			// Starting at 1 means any group off the exact forward axis can be chosen. With no
			// groups, the method returns before zooming.
			float minProj = 1f;
			BrickGroup minGroup = null;

			foreach (string groupName in this.groups.Keys)
			{
				BrickGroup group = this.groups[groupName];

				Vector3 testPos = group.transform.position;
				Bounds bounds = group.GetCalculatedBounds();
				float boundMagnitude = bounds.size.magnitude;

				
				Vector3 dirToTest = (testPos - cam.transform.position).normalized * depth;
				
				float groupCosine = Vector3.Dot(cam.transform.forward, dirToTest.normalized);

				if (Mathf.Abs(groupCosine) < minProj)
				{
					minProj = Mathf.Abs(groupCosine);
					minGroup = group;
				}

				// Red and yellow boxes only show off-axis groups for debugging. They do not affect
				// the zoom.
				if (Mathf.Abs(groupCosine) < Mathf.Abs(maxRightSideCosine))
				{
					this.DrawBounds(bounds, group.transform, Color.red);
				}
				else
				{
					this.DrawBounds(bounds, group.transform, Color.yellow);
				}
			}

			if (minGroup == null) return;

			Vector3 pointOnCamLine = GetClosestPointOnLineSegment(cam.transform.position, cam.transform.position + cam.transform.forward * 1000, minGroup.transform.position);

			float backwardsDist = (pointOnCamLine - cam.transform.position).magnitude - 20;

			float cheight = 2.0f * backwardsDist * Mathf.Tan (this.cameraHolder.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad);
			float cwidth = this.cameraHolder.GetComponent<Camera>().aspect * cheight;

			float projDist = (pointOnCamLine - minGroup.transform.position).magnitude - cwidth / 2;

			// The offset is converted to a frustum height and then to a distance using the inverse
			// of the height formula above. The result is applied as a negative absolute zoom.
			float newHeight = projDist / cam.aspect;
			float zoomChange = newHeight / Mathf.Tan (this.cameraHolder.GetComponent<Camera>().fieldOfView * 0.5f * Mathf.Deg2Rad) * 0.5f;
			this.cameraHolder.AdjustZoomAbsolute(-zoomChange);
		}

		/// <summary>
		/// Projects P onto AB as t = AP·AB / |AB|² and clamps t to the range 0 to 1. For example, A
		/// = (0,0,0), B = (10,0,0), P = (4,3,0) gives t = 0.4 and the point (4,0,0), while P =
		/// (-2,1,0) gives t &lt; 0 and returns A. A and B must differ, or t becomes 0/0.
		/// </summary>
		public Vector3 GetClosestPointOnLineSegment(Vector3 A, Vector3 B, Vector3 P)
		{
			Vector3 AP = P - A;        //Vector from A to P   
			Vector3 AB = B - A;        //Vector from A to B  
			
			float magnitudeAB = AB.sqrMagnitude;     //Magnitude of AB vector (it's length squared)     
			float ABAPproduct = Vector3.Dot(AP, AB);    //The DOT product of a_to_p and a_to_b     
			float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  
			
			if (distance < 0)     //Check if P projection is over vectorAB     
			{
				// snap to A
				return A;
			}
			if (distance > 1)
			{
				// snap to B
				return B;
			}

			return A + AB * distance;
		}

		/// <summary>
		/// Builds the eight corners from centre ± extents and draws the twelve edges. Each line
		/// stays visible for 5 seconds.
		/// </summary>
		private void DrawBounds(Bounds bounds, Transform t, Color col)
		{
			float time = 5;
			Vector3 center = bounds.center;
			
			Vector3 extents = bounds.extents;
			Vector3 frontTopLeft = new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z);
			Vector3 frontTopRight = new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z);
			Vector3 frontBottomLeft = new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z);
			Vector3 frontBottomRight = new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z);
			Vector3 backTopLeft = new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z);
			Vector3 backTopRight = new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z);
			Vector3 backBottomLeft = new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z);
			Vector3 backBottomRight = new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z);

			Debug.DrawLine(frontTopLeft, frontTopRight, col, time);
			Debug.DrawLine(frontTopRight, frontBottomRight, col, time);
			Debug.DrawLine(frontBottomRight, frontBottomLeft, col, time);
			Debug.DrawLine(frontBottomLeft, frontTopLeft, col, time);
			
			Debug.DrawLine(backTopLeft, backTopRight, col, time);
			Debug.DrawLine(backTopRight, backBottomRight, col, time);
			Debug.DrawLine(backBottomRight, backBottomLeft, col, time);
			Debug.DrawLine(backBottomLeft, backTopLeft, col, time);
			
			Debug.DrawLine(frontTopLeft, backTopLeft, col, time);
			Debug.DrawLine(frontTopRight, backTopRight, col, time);
			Debug.DrawLine(frontBottomRight, backBottomRight, col, time);
			Debug.DrawLine(frontBottomLeft, backBottomLeft, col, time);
		}

		/// <summary>
		/// Removes every iTween on the group at once; GetComponent finds one at a time, so the loop
		/// repeats until none is left. If a rotation was saved by an earlier shake, it is restored
		/// first, so repeated shakes do not pile up turns. The group then rocks ±20° about the
		/// vertical four times over 0.4 s.
		/// </summary>
		private IEnumerator ShakeModelAndMoveBack(BrickGroup dragGroup)
		{
			bool deltween = true;
			while (deltween)
			{
				iTween tween = dragGroup.gameObject.GetComponent<iTween>();
				if (tween != null)
				{
					Object.DestroyImmediate(tween);

					deltween = true;
				}
				else
				{
					deltween = false;
				}
			}

			if (dragGroup.origRotSet)
			{
				dragGroup.transform.rotation = dragGroup.origRot;
			}

			Quaternion currot = dragGroup.transform.rotation;
			dragGroup.origRot = currot;
			dragGroup.origRotSet = true;
			
			Quaternion roty1 = Quaternion.AngleAxis(20, Vector3.up);
			Quaternion roty2 = Quaternion.AngleAxis(20f, -Vector3.up);

			iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", (currot * roty1).eulerAngles, "time", 0.1f, "delay", 0.0));
			iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", (currot * roty2).eulerAngles, "time", 0.1f, "delay", 0.1f));
			iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", (currot * roty1).eulerAngles, "time", 0.1f, "delay", 0.2f));
			iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", (currot * roty2).eulerAngles, "time", 0.1f, "delay", 0.3f));

			// The move back is issued one frame later. By then, a caller that updated
			// lastPlacedPos right after StartCoroutine has already done so.
			yield return null;

			// After the 0.4 s shake, the group glides to lastPlacedPos over 0.3 s and turns back
			// to its starting rotation.
			iTween.MoveTo(dragGroup.gameObject, iTween.Hash("position", dragGroup.lastPlacedPos, "time", 0.3f, "delay", 0.4f));
			iTween.RotateTo(dragGroup.gameObject, iTween.Hash("rotation", currot.eulerAngles, "time", 0.1f, "delay", 0.4f));

			SoundManager.instance.PlaySound(SoundNames.FX_ALERT);
		}

		/// <summary>
		/// Returns true when the 2D cross product of a→b and a→c is positive. For example, a =
		/// (0,0), b = (1,0), c = (1,1) gives 1 × 1 − 0 × 1 = 1, so true.
		/// </summary>
		private bool isClockwise(Vector2 a, Vector2 b, Vector2 c)
		{
			return ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) > 0;
		}

		public void RotateCamera(float amount)
		{
			// Scales the input down by 100. For example, 5 moves the rail by 0.05.
			this.cameraHolder.SetRailPos(this.cameraHolder.GetRailPos() + amount/100);
		}

		public int GetNumTotalGroups()
		{
			return this.groups.Count();
		}

		/// <summary>
		/// Counts groups flagged isPlacedCorrect, including locked groups and groups outside the
		/// repair set, which Build marks as placed.
		/// </summary>
		public int GetNumGroupsPlacedCorrect()
		{
			int n = 0;
			foreach( BrickGroup g in this.groups.Values )
			{
				n += g.isPlacedCorrect == true ? 1 : 0;
			}
			return n;
		}

		public bool IsMissionBuild
		{
			get;
			set;
		}

		/// <summary>
		/// With a positive repairCount, only the modules returned by GetModuleRepairOrder are
		/// scattered for building. Every other module starts in place. Otherwise every module is
		/// scattered. Build expects empty dictionaries, since groups.Add and shadowGroups.Add throw
		/// on an id already present.
		/// </summary>
		public void Build( LegoModelVO model , int repairCount)
		{
			this.model = model; // Save for future reference.
			this.mainCompleteBounds = new Bounds ();
			this.mainBuildBounds = new Bounds ();

			List<string> activeModuleIds = new List<string>();

			if (repairCount > 0 )
			{
				activeModuleIds = model.modelBuildData.GetModuleRepairOrder(repairCount);
			}
			else
			{
				activeModuleIds = (from m in model.modelBuildData.modules select m.id).ToList();
			}

			this.cameraHolder.SetCameraPath(model.modelBuildData.camera.path);
			Vector3[] lookPath = model.modelBuildData.camera.lookPath.ToArray();
			// Only the copied look points are raised by 3. The model's own path data stays as it
			// was.
			for (int i = 0; i < model.modelBuildData.camera.lookPath.Length; i++)
			{
				lookPath[i].y += 3.0f; // Need to tweak it so making the rock look better.
			}

			this.cameraHolder.SetCameraLookPath(lookPath);

			// The rail starts at 0.25 and then moves back by 50 along the rail, giving the opening
			// pan toward the model.
			this.cameraHolder.SetRailPos(0.25f); // Far end of rail.

			// Move along the rail in opposite direction during pan to model.
			this.cameraHolder.MoveAlongRail( -50.0f);
				

            mainModel = ModelFactory.Instance.BuildModel(model, ModelFactory.LOD_LEVEL.FULL);
            mainModel.transform.parent = this.gameObject.transform;
            mainModel.transform.localPosition = new Vector3(0f,0f,0f);  
            // The ghost copy must be made here, before the group loop below indexes shadowGroups.
            this.DrawClone(mainModel); 

			// Get the bricks from the model.
			this.bricks = this.mainModel.GetComponentsInChildren<Brick>();
			BrickGroup[] brickGroups = this.mainModel.GetComponentsInChildren<BrickGroup>();
			// Groups whose ids share a hash code become one interchangeable set.
			var groupsByIdHash = from b in brickGroups group b by b.id.GetHashCode();

			// Attach groups together so that they know about each other.
			foreach( var item in groupsByIdHash )
			{
				List<string> similarIds = (from b in item select b.id).ToList();
				foreach( BrickGroup b in item )
				{
					// Every group in a set receives the same list object, not a copy.
					b.similarGroupIds = similarIds;
				}
			}

			// Save the origianl positions of the bricks and groups.
			for (int i = 0; i < this.bricks.Length; i++)
			{
				// Start positions are saved before anything is scattered, so they record the
				// assembled layout that later serves as the snap target.
				this.bricks[i].SaveStartPosition();
				this.bricks[i].isAtStartpos = true;
			}

			for (int i = 0; i < brickGroups.Length; i++)
			{
				brickGroups[i].SaveStartPosition();
				brickGroups[i].isPlacedCorrect = false;

				ModuleData md = model.modelBuildData.GetModule(brickGroups[i].id);
				brickGroups[i].singleBrick = md.bricks.Length == 1;
				// Locked modules can never be dragged. Single-brick groups skip the assembly step
				// and place their brick linearly when snapped.
				brickGroups[i].dragable = !md.buildLocked;

				// The complete footprint is taken before this group moves. The build footprint is
				// taken after it moves.
				this.mainCompleteBounds.Encapsulate(ModelFactory.GetBounds(brickGroups[i].gameObject, false));

				// Locked modules and modules outside the repair set stay assembled and count as
				// placed, and their ghosts are hidden.
				if (md.buildLocked || activeModuleIds.Contains (md.id) == false)
				{
					brickGroups[i].transform.localPosition = md.localPosition;
					brickGroups[i].isPlacedCorrect = true;

					this.shadowGroups[md.id].gameObject.SetActive(false);
				}
				else
				{
					// Active groups go to their scatter position. Each brick gets its own
					// scattered pose, and a box collider is added so the group can be picked.
					brickGroups[i].transform.localPosition = md.buildStartLocalPosition;


					Brick[] brickChildren = brickGroups[i].GetComponentsInChildren<Brick>();
					for (int b = 0; b < brickChildren.Length; b++) 
					{
						brickChildren[b].isAtStartpos = false;
					
						BrickData d = model.modelBuildData.GetBrick(brickChildren[b].id);
						brickChildren[b].transform.localPosition = d.buildStartLocalPosition; 
						brickChildren[b].transform.localRotation = d.buildStartLocalRotation;
					}

					ModelFactory.AddBoxCollider(brickGroups[i].gameObject, false);                                    
				}

				this.mainBuildBounds.Encapsulate(ModelFactory.GetBounds(brickGroups[i].gameObject, false));

				// Release handling sends rejected groups back to this position.
				brickGroups[i].lastPlacedPos = md.buildStartLocalPosition;

				brickGroups[i].CreateCombinedCopy(0f); // Create combined copy localy.
				this.groups.Add(brickGroups[i].id, brickGroups[i]);
			}
		}

		/// <summary>
		/// Rebuilds the picking collider to fit the assembled group.
		/// </summary>
		private void HandleOnBricksPlacedCorrect( BrickGroup group )
		{
			this.AddBoxCollider( group.gameObject );
		}

		/// <summary>
		/// Unity's Vector3 == compares within a tiny tolerance. A group counts as in place only
		/// when it sits at its start position.
		/// </summary>
		private void CheckAtRightPosition( BrickGroup group )
		{
			if( group.transform.position == group.startPosition )
			{
				group.dragable = false;
				group.isPlacedCorrect = true;
				this.shadowGroups[group.id].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Sweeps a sphere of radius 1 along the touch ray and keeps only BrickGroup colliders. The
		/// hits are sorted by on-screen distance from the touch, not by depth.
		/// </summary>
		private List<RaycastHit> GetGroupsHitAt( Vector2 screenPos )
		{
			Ray ray = Camera.main.ScreenPointToRay( screenPos );
			
			List<RaycastHit> hits = new List<RaycastHit>();
			RaycastHit[] arr = Physics.SphereCastAll(ray, 1.0f);
			
			foreach( RaycastHit h in arr )
			{
				if( h.collider.gameObject.GetComponent<BrickGroup>() != null )
				{
					hits.Add( h );
				}
			}
			
			hits.Sort( (RaycastHit p1, RaycastHit p2) => {
				return Vector2.Distance(screenPos, Camera.main.WorldToScreenPoint(p1.point)).CompareTo(Vector2.Distance(screenPos, Camera.main.WorldToScreenPoint(p2.point)));
			} );
			return hits;
		}
		
		/// <summary>
		/// A thin ray version that sorts BrickGroup hits by distance along the ray.
		/// </summary>
		private List<RaycastHit> GetBricksHitAt( Vector2 screenPos )
		{
			Ray ray = Camera.main.ScreenPointToRay(screenPos);
			
			return (from raycasthit in Physics.RaycastAll(ray)
			        where raycasthit.collider.gameObject.GetComponent<BrickGroup>() != null
			        orderby raycasthit.distance
			        select raycasthit).ToList();
		}

		/// <summary>
		/// Any existing box is destroyed and a new one added. The rotation is zeroed while
		/// measuring, so the world bounds line up with the object's axes.
		/// </summary>
		private BoxCollider AddBoxCollider( GameObject go )
		{
			BoxCollider bc = go.GetComponent<BoxCollider>();
			if( bc != null )
			{
				Destroy( bc );
			}

			Quaternion rot = go.transform.rotation;
			go.transform.rotation = Quaternion.Euler(0, 0, 0);
			Bounds b = ModelFactory.GetBounds(go, false);
			bc = go.AddComponent<BoxCollider>();
			// The centre is converted into local space, while the size is used as measured in
			// world units.
			bc.center = go.transform.InverseTransformPoint(b.center);
			bc.size = b.size;
			
			go.transform.rotation = rot;

			return bc;
		}

		/// <summary>
		/// The copy is moved onto the "Ghostmodel" layer for the ghost cameras. Renderers whose
		/// material name contains "DecorationBase" are hidden.
		/// </summary>
		private void DrawClone( GameObject original )
		{
			int layerGhost = LayerMask.NameToLayer("Ghostmodel");

            // Create a copy of the model.
            this.shadow = Instantiate (original);
            
            // Set the given layer for all the transforms.
            Transform[] transforms = this.shadow.GetComponentsInChildren<Transform>();
            foreach( Transform t in transforms )
            {
                t.gameObject.layer = layerGhost;
            }
            
            // Set the material for all the new mesh.
            Renderer[] r = this.shadow.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < r.Length; i++)
            {
                if (r[i].sharedMaterial.name.Contains("DecorationBase"))
                {
                    r[i].material.mainTexture = null;
                    r[i].enabled = false;                    
                }
                
                r[i].sharedMaterial = this.ghostMaterial;
                // The colour is set on the shared ghost material, so every renderer using that
                // material shows it.
                r[i].sharedMaterial.color = this.ghostMaterialColor;
            }

            BrickGroup[] brickGroups = this.shadow.GetComponentsInChildren<BrickGroup>();
            for (int i = 0; i < brickGroups.Length; i++)
            {
                // Every ghost group is registered under its id and starts on the unhighlighted
                // layer and colour.
                brickGroups[i].CreateCombinedCopy(0f); // Create combined copy localy.
                this.shadowGroups.Add(brickGroups[i].id, brickGroups[i]);
                this.HighlightShadow(brickGroups[i].id, false);
            }
            // The ghost stays hidden until a drag begins.
            this.ShowGhostModel(false);
		}

		private void ShowGhostModel( bool value )
		{
            // The null check covers calls made before DrawClone has created the ghost.
            if (this.shadow)
            {
                this.shadow.SetActive(value);
            }
			this.cameraGhost.SetActive(value);
		}

		/// <summary>
		/// Switching renderers to the "GhostmodelSel" layer and the selected colour marks a slot as
		/// a valid target. Turning the highlight off puts them back. Using .material gives each
		/// renderer its own colour instance.
		/// </summary>
		private void HighlightShadow(string groupname, bool value)
		{
			BrickGroup group = this.shadowGroups[groupname];
			// Set the material for all the new mesh.
			Renderer[] r = group.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < r.Length; i++)
			{
				r[i].material.color = value ? this.ghostMaterialColorSelectedBricks : this.ghostMaterialColor;
				if( value )
				{
					r[i].gameObject.layer = LayerMask.NameToLayer("GhostmodelSel");
				}
				else
				{
					r[i].gameObject.layer = LayerMask.NameToLayer("Ghostmodel");
				}
			}
		}

		private float completedTime = 0;
		private float dragSpinSpeed = 0;

		/// <summary>
		/// While panning and no press is held, the rail advances 0.1 per second plus dragSpinSpeed.
		/// The spin speed decays by a factor of 1 − 5 × deltaTime each frame, so at 60 fps about
		/// half a percent of it remains after one second.
		/// </summary>
		protected override void Update()
		{
			base.Update();
			if (this.panCamera)
			{
				if (!this.isDown)
				{
					this.cameraHolder.SetRailPos(this.cameraHolder.GetRailPos() + 0.1f * Time.deltaTime + this.dragSpinSpeed * Time.deltaTime);
					this.dragSpinSpeed *= 1f - Time.deltaTime * 5;
				}

				this.completedTime += Time.deltaTime;
			}
			// Until the build is complete, lastDrag is refreshed after 5 idle seconds, so
			// timeSinceLastDrag stays under about 5.
			if (this.model != null && this.timeSinceLastDrag > 5f && this.buildComplete == false)
			{
				this.ResetLastDragTime();
			}
            
            // turdCountdown counts down and is reset to 1 whenever it drops below zero, so it
            // wraps about once per second.
            this.turdCountdown -= Time.deltaTime;
            if (this.turdCountdown < 0)
            {
                this.turdCountdown = 1f;
            }
		}

		private bool isDown = false;
		private float turdCountdown = 0;

		private bool CheckBuildDone()
		{
			// Counts are compared each time this is called. Every successful call raises the
			// event, plays the sound and starts the camera pan.
			if (this.GetNumGroupsPlacedCorrect () == this.GetNumTotalGroups ())
			{
				if( this.OnBuildComplete != null )
				{
					this.OnBuildComplete();
				}
				this.buildComplete = true;
				this.panCamera = true;
                this.PlaySound("build_success");    

				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true only when every module listed in the group's buildGroupDependencies is
		/// placed. An empty list returns true, and an id missing from groups throws.
		/// </summary>
		private bool CheckDependencies( string groupName )
		{
			string[] dependencies = this.model.modelBuildData.GetModule(groupName).buildGroupDependencies;
			
			for( int i = 0; i < dependencies.Length; i++ )
			{
				if( this.groups[dependencies[i]].isPlacedCorrect == false )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Puts every group at its assembled local position with instant brick placement, then runs
		/// the completion check. That check raises OnBuildComplete.
		/// </summary>
		public void DebugFinishBuild()
		{
			foreach( BrickGroup g in this.groups.Values )
			{
				g.transform.localPosition = this.model.modelBuildData.GetModule(g.id).localPosition;
				g.isPlacedCorrect = true;
				g.PlaceBricksCorrect(0f, 0f, 0f, 0f);
				
			}
			this.CheckBuildDone();
		}
	}
}

/*
 * Keeps the island scene's objects in step with an IslandData snapshot and turns player input into
 * camera moves and game events. ShowIsland gathers the scene's slots, obstacles, decorations,
 * exits, areas and road networks from active children, and UpdateIslandData then sets their
 * visibility, models and navigation agents from the data. HandleInput and HandleGui raycast into
 * the scene and fly the CameraHolder. They switch between OVERVIEW, AREA and MODEL through
 * SetMode, which swaps LOD levels and raises OnChangeMode with the matching island, area or slot
 * id. Obstacle clearing, vehicle routes, reward bricks and decoration or SKU award feedback run
 * through coroutines and events, and lockForInput makes both input entry points ignore events
 * while award feedback plays. InitializeScene must set cameraHolder and the microbuild hit tester,
 * and ShowIsland must fill the collections, before most other methods can run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using helpers;
using model.vo;
using model.vo.island;
using model.vo.legomodel;
using view.components.sound;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

namespace view.components.island
{
	/// <summary>
	/// Visual representation of the island scene for easy reference.
	/// Contains all important elements that need to be changed during gameplay e.g. positions, in- & visibility. 
	/// </summary>
	public class Island : StandardScene, ISceneRoot
	{
		/// <summary>
		/// OnClearObstacle uses BuildSlotEvent and passes the cleared obstacle's id with an empty
		/// second argument.
		/// </summary>
		public delegate void BuildSlotEvent(string id, string modelid);

		public delegate void ClickActivity(int brickReward);

		public delegate void EventHandler(string id);

		public delegate void EventProgress(string id, float value);

		public delegate void MicroBuildSlotEvent(string id, string modelid, string connectBuildslotId);

		public delegate void ModeEvent(IslandEnum.MODE mode, string id);

		/// <summary>
		/// Serialized, but ShowIsland replaces it with the first ActivityArea among the children;
		/// it supplies island-mesh points, activity-area position checks and the roaming area for
		/// vehicles and creatures.
		/// </summary>
		[SerializeField]
		ActivityArea activityArea;

		/// <summary>
		/// Optional crosshair prefab added to a microbuild while it is moveable; when null, no
		/// crosshair is added.
		/// </summary>
		[SerializeField]
		GameObject placeMicrobuildPrefab;

		/// <summary>
		/// Instantiated under a building slot that an active microbuild mission targets; the copies
		/// are tracked in microbuildDistanceGameObjects so RemoveMissionRangeVisual can destroy
		/// them all at once.
		/// </summary>
		[SerializeField]
		GameObject placeMicrobuildDistancePrefab;

		List<GameObject> microbuildDistanceGameObjects = new List<GameObject>();

		/// <summary>
		/// Optional; every use checks it for null first.
		/// </summary>
		[SerializeField]
		IngamePanel ingamePanel;
		/// <summary>
		/// Model definitions keyed by model id, replaced by ShowIsland; lookups here use the
		/// indexer, so an id that is absent throws KeyNotFoundException.
		/// </summary>
		Dictionary<string, LegoModelVO> models = new Dictionary<string, LegoModelVO>();
		IslandData islandData;
		IslandArea[] areas;

		Decoration[] decorations;
		RoadNetwork[] roadnetworks;
		List<BuildSlot> buildSlots;
		List<Obstacle> obstacles;
		List<IslandExit> exits;
		List<MicroBuildSlot> microbuilds;
		/// <summary>
		/// Obstacle ids waiting because the model they need is already busy clearing another
		/// obstacle; CLEAR_OBSTACLE_ACCEPT starts the first entry and removes it.
		/// </summary>
		List<string> clearObstacleQue = new List<string>();

		CameraHolder cameraHolder;
		IslandEnum.MODE currentMode;
		IslandArea currentArea;
		bool drawGui;
		/// <summary>
		/// May hold a MicroBuildSlot as well as a plain slot; MODEL mode reads its id, so it must
		/// be set before SetMode(MODEL).
		/// </summary>
		BuildSlot selectedBuildSlot;
		/// <summary>
		/// True from the moment a drag grabs a moveable microbuild until that drag's onUp input.
		/// </summary>
		bool dragMicroBuild;
		/// <summary>
		/// The microbuild picked for moving; SetMode keeps it only while it is also the selected
		/// slot, and ClearMicroBuildSelection resets it.
		/// </summary>
		MicroBuildSlot currentMicroBuild;
		/// <summary>
		/// The slot with id "microbuild", unlocked at the end of each UpdateMicrobuilds.
		/// </summary>
		BuildSlot microBuildSlot;
		/// <summary>
		/// Holds the colliders a dragged microbuild must not overlap; after MoveToPoint, its
		/// lastOkPos is where the dragged model is placed.
		/// </summary>
		BuildSlotHitareTest microbuildHittest;

		/// <summary>
		/// Bricks lying on the ground that have not been picked up yet; clicks are matched against
		/// their screen positions.
		/// </summary>
		List<RewardBrick> rewardBricks = new List<RewardBrick>();

		/// <summary>
		/// Set by OnLockInput; while true, HandleGui and HandleInput return at once.
		/// </summary>
		bool lockForInput;
		/// <summary>
		/// Screen distance between the pointer-down point and the grabbed microbuild's screen
		/// position; it is subtracted while dragging so the model keeps its offset under the
		/// finger.
		/// </summary>
		Vector2 microbuildDragOffset;

		/// <summary>
		/// Baseplates created for built slots, keyed by slot data id; Dictionary.Add throws if an
		/// id is already present.
		/// </summary>
		Dictionary<string, GameObject> basePlates = new Dictionary<string, GameObject>();
		/// <summary>
		/// Reward bricks from one slot's yield, keyed by slot id; when all of them are collected,
		/// the entry is removed and the slot's yield is reset.
		/// </summary>
		Dictionary<string, List<RewardBrick>> buildslotYields = new Dictionary<string, List<RewardBrick>>();

		/// <summary>
		/// When Main has not been initialized yet, the running scene's name is stored as
		/// Config.START_ISLAND before Init runs.
		/// </summary>
		void Awake()
		{
			if (!Main.INITIALIZED)
			{
				Config.START_ISLAND = SceneManager.GetActiveScene().name;
			}
			Init();
		}

		/// <summary>
		/// After the base setup, finds the CameraHolder, listens for drags that leave the current
		/// area, and creates the microbuild hit tester.
		/// </summary>
		public override void InitializeScene()
		{
			base.InitializeScene();
			cameraHolder = GetComponentInChildren<CameraHolder>();
			cameraHolder.OnDragOutArea += HandleCameraHolderDragOut;
			cameraHolder.speed = 1;
			// The hit tester sits on its own root object with a 1×1×1 box at the origin; the box
			// is resized to a microbuild's bounds when a drag starts.
			GameObject go = new GameObject();
			go.name = "microbuildHittest";
			microbuildHittest = go.AddComponent<BuildSlotHitareTest>();
			microbuildHittest.SetBoxCollider(new Bounds(Vector3.zero, Vector3.one));
		}

		public event ModeEvent OnChangeMode;

		public event EventHandler OnBuildZoomComplete;

		public event BuildSlotEvent OnClearObstacle;

		public event EventHandler OnClearInactive;

		public event EventHandler OnClearObstacleBegin;

		public event EventHandler OnAllDecorationsAwarded;

		public event EventHandler OnMoveMicroBuild;

		public event EventHandler OnVehicleMoveMissionStart;

		public event EventProgress OnVehicleMoveMissionProgress;

		/// <summary>
		/// Raised from Update with the argument "planes" when the P key is pressed.
		/// </summary>
		public event EventHandler OnDebugButtonClicked;

		public event ClickActivity OnCatchCritter;

		public event ClickActivity OnClickBrick;

		/// <summary>
		/// Raised by OnLockInput with the same value it stores in lockForInput.
		/// </summary>
		public event Action<bool> LockInput;

		/// <summary>
		/// Raised by CheckUnawardedSKU for the first pending SKU reward, just before that reward is
		/// marked as awarded.
		/// </summary>
		public event EventHandler<SKURewardEvent> OnSKURewardFound;

		/// <summary>
		/// Entry point for showing an island; it must run before UpdateIslandData or any input,
		/// because it fills every collection those read.
		/// </summary>
		public void ShowIsland(IslandData islandData, Dictionary<string, LegoModelVO> models, string slotIdToZoomTo = null)
		{
			drawGui = true;
			this.models = models;

			// GetComponentsInChildren leaves out inactive objects by default, so only the active
			// children are collected.
			buildSlots = GetComponentsInChildren<BuildSlot>().ToList();
			obstacles = GetComponentsInChildren<Obstacle>().ToList();
			decorations = GetComponentsInChildren<Decoration>();
			exits = GetComponentsInChildren<IslandExit>().ToList();
			areas = GetComponentsInChildren<IslandArea>();
			roadnetworks = GetComponentsInChildren<RoadNetwork>();
			activityArea = GetComponentInChildren<ActivityArea>();
			microBuildSlot = GetBuildSlot("microbuild");
			microbuilds = new List<MicroBuildSlot>();

			// The panel's build-slot clicks take the same path as a SELECT_BUILDSLOT gui event.
			if (ingamePanel != null)
			{
				ingamePanel.SetLegomodelVOs(models);
				ingamePanel.OnBuildSlotClicked += HandleBuildslotClicked;
			}

			// Area ids are set before UpdateIslandData because reward placement there calls
			// GetArea(slot.areaId).
			UpdateAreaIds();
			UpdateIslandData(islandData);
			// Slots already unlocked at show time have wasLocked cleared, so HandleSlotChange does
			// not play their unlock sequence later.
			foreach (BuildSlot buildSlot in buildSlots)
			{
				BuildslotData bsd = islandData.GetBuildSlotData(buildSlot.id);
				if (bsd != null && bsd.isLocked == false && bsd.wasLocked)
				{
					bsd.wasLocked = false;
				}
			}

			cameraHolder.mainCamera.enabled = true;
			// After the shrink path, the camera calls AdjustCamera with slotIdToZoomTo.
			cameraHolder.DoShrinkPath(AdjustCamera, slotIdToZoomTo);
		}

		/// <summary>
		/// With a null or empty id, or an id matching no slot, the camera stays wherever
		/// DoShrinkPath left it; otherwise it flies into the slot's area and switches to AREA mode.
		/// </summary>
		void AdjustCamera(string slotIdToZoomTo)
		{
			if (slotIdToZoomTo == string.Empty || slotIdToZoomTo == null)
				return;

			IEnumerable<BuildSlot> foundSlots = from a in buildSlots where a.id == slotIdToZoomTo select a;

			if (foundSlots.Count() == 0)
				return;

			BuildSlot slot = foundSlots.First();
			// zoom to slot?
			if (slotIdToZoomTo != null && slotIdToZoomTo != string.Empty)
			{
				SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_IN);
				// do camera zoom to node
				currentArea = ((from a in areas where a.id == slot.areaId select a).First());
				cameraHolder.FlyToArea(currentArea, slot.transform.position);
				SetMode(IslandEnum.MODE.AREA);
			}
		}

		/// <summary>
		/// Plays a slot's unlock sequence only once; wasLocked is cleared first, so a repeat call
		/// with the same data does nothing.
		/// </summary>
		void HandleSlotChange(BuildslotData bsd)
		{
			if (!bsd.isLocked && bsd.wasLocked)
			{
				bsd.wasLocked = false;
				BuildSlot buildSlot = GetBuildSlot(bsd.id);
				buildSlot.StartUnlockSequence();
			}
		}

		/// <summary>
		/// Each slot, obstacle and decoration takes the id of the area it is nested under; if an
		/// object is nested under two areas, the later one in areas wins.
		/// </summary>
		void UpdateAreaIds()
		{
			foreach (IslandArea area in areas)
			{
				BuildSlot[] tempslots = area.GetComponentsInChildren<BuildSlot>();
				foreach (BuildSlot bs in tempslots)
				{
					bs.areaId = area.id;
				}
				Obstacle[] tempObstacles = area.GetComponentsInChildren<Obstacle>();
				foreach (Obstacle os in tempObstacles)
				{
					os.areaId = area.id;
				}
				Decoration[] tempDecorations = area.GetComponentsInChildren<Decoration>();
				foreach (Decoration ds in tempDecorations)
				{
					ds.areaId = area.id;
				}
			}
		}

		/// <summary>
		/// The order matters: slots get their colliders before obstacle placement tests against
		/// them, and the award step needs those colliders for GetPointInFrontOfBuildslot.
		/// </summary>
		public void UpdateIslandData(IslandData islandData)
		{
			this.islandData = islandData;
			UpdateMicrobuilds();
			UpdateBuildslots();
			UpdateObstacles();
			UpdateDecorations();
			UpdateExits();
			// Forced so OnChangeMode is raised again with fresh data even when the mode has not
			// changed.
			SetMode(currentMode, true);
			HandleUnawardedAwards();
			UpdateIngamePanel();
		}

		/// <summary>
		/// Creates a MicroBuildSlot for each microbuild data id not yet present, reuses the ones
		/// already present, and updates their area and moveable state.
		/// </summary>
		void UpdateMicrobuilds()
		{
			List<MicrobuildData> microbuildsdata = islandData.GetAllMicroBuildData();

			for (int i = 0; i < microbuildsdata.Count(); i++)
			{
				MicroBuildSlot microbuild = null;
				// Ids already in microbuilds are not rebuilt, so repeated updates only refresh
				// state.
				if (microbuilds.Where(m => m.id == microbuildsdata[i].id).Count() == 0)
				{
					GameObject model = ModelFactory.Instance.BuildModel(models[microbuildsdata[i].modelGameData.id], ModelFactory.LOD_LEVEL.HIGH);
					GameObject go = new GameObject()
					{
						name = "Microbuild_" + microbuildsdata[i].id,
						transform = {parent = this.transform, position = microbuildsdata[i].position}
					};
					microbuild = go.AddComponent<MicroBuildSlot>();
					microbuild.id = microbuildsdata[i].id;
					microbuild.modelGameData = microbuildsdata[i].modelGameData;
					microbuilds.Add(microbuild);

					microbuild.AddModel(model, true);
					// The new model's box collider is registered with the hit tester so other
					// dragged microbuilds avoid it.
					BoxCollider col = ModelFactory.AddBoxCollider(microbuild.gameObject, false);
					microbuildHittest.AddAvoidAble(col);
				}
				else
				{
					microbuild = microbuilds.Where(m => m.id == microbuildsdata[i].id).First();
				}

				// Every area containing the position is checked, and the last match sets areaId.
				foreach (IslandArea area in areas)
				{
					if (area.IsPointInsideArea(microbuild.transform.position))
					{
						microbuild.areaId = area.id;
					}
				}

				// Moveable microbuilds bounce, get a crosshair when the prefab is set, and show
				// the mission range marker for their model id.
				if (microbuildsdata[i].moveable)
				{
					microbuild.StartJumpAnim();
					if (placeMicrobuildPrefab != null)
					{
						GameObject go = GameObject.Instantiate(placeMicrobuildPrefab);
						microbuild.AddCrosshair(go);
					}

					AddMissionRangeVisual(microbuild.modelGameData.id);
					microbuild.moveable = true;
				}
				else
				{
					microbuild.StopJumpAnim();
					microbuild.RemoveDragVisuals();
					microbuild.moveable = false;
					// RemoveMissionRangeVisual destroys every range marker, not only this
					// microbuild's, so a later non-moveable entry removes markers added earlier in
					// this loop.
					RemoveMissionRangeVisual();
				}
			}

			microBuildSlot.isLocked = false;
		}

		/// <summary>
		/// Slots with no data are skipped entirely, so they get no collider and are not registered
		/// with the hit tester.
		/// </summary>
		void UpdateBuildslots()
		{
			for (int i = 0; i < buildSlots.Count; i++)
			{
				BuildslotData data = islandData.GetBuildSlotData(buildSlots[i].id);
				if (data == null)
					continue;

				// The else branch below hides the slot while it is locked.
				buildSlots[i].isLocked = data.isLocked;
				buildSlots[i].isBuildOn = data.isBuildOn;

				// Models are built only when the slot has none yet, so repeated calls keep the
				// existing model, agent and position.
				if (buildSlots[i].isBuildOn)
				{
					buildSlots[i].modelGameData = data.modelGameData;
					buildSlots[i].gameObject.SetActive(true);

					if (!buildSlots[i].HasModel())
					{
						GameObject model = ModelFactory.Instance.BuildModel(models[data.modelGameData.id], ModelFactory.LOD_LEVEL.HIGH);
						Bounds cBounds = ModelFactory.GetBounds(model, false);
						// Horizontal half-diagonal of the model's bounds; extents x=3 and z=4 give
						// a radius of 5 for the navigation agents.
						float radius = new Vector2(cBounds.extents.x, cBounds.extents.z).magnitude;

						// Only unlocked built slots get a baseplate.
						if (!data.isLocked)
						{
							GameObject baseplate = Resources.Load("Prefabs/BasePlates/" + data.modelGameData.baseplateId) as GameObject;
							if (baseplate == null)
							{
								// Fallback used when no baseplate prefab matches the model's
								// baseplateId.
								baseplate = Resources.Load("Prefabs/BasePlates/EmptyLot_8") as GameObject;
							}
							GameObject newBaseplate = GameObject.Instantiate(baseplate);

							LODModel[] lods = newBaseplate.GetComponentsInChildren<LODModel>();
							foreach (LODModel lod in lods)
							{
								lod.Init();
							}
							buildSlots[i].AddBaseplate(newBaseplate);
							// Add throws if this slot id already has a baseplate entry.
							basePlates.Add(data.id, newBaseplate);
						}

						switch (data.modelGameData.category)
						{
							case ModelEnum.CATEGORY.BUILDING:
								buildSlots[i].AddModel(model, true);

								if (data.isBroken)
								{
									buildSlots[i].ShowAsBroken();
								}
								else
								{
									buildSlots[i].StartBuildingAmbience();
								}

								// A NavMeshObstacle goes on the model only when the baseplate has
								// none, or when there is no baseplate because the slot is locked.
								if (!basePlates.ContainsKey(data.id) || basePlates[data.id].GetComponentInChildren<NavMeshObstacle>() == null)
								{
									NavMeshObstacle obstacle = model.AddComponent<NavMeshObstacle>();
									// Radius is 0.6 of the larger horizontal extent; extents of 5
									// and 3 give a radius of 3.
									obstacle.radius = Mathf.Max(cBounds.extents.x, cBounds.extents.z) * 0.6f;
									obstacle.height = cBounds.size.y;
								}
								break;
							// Vehicles are parented to the island rather than the slot so they can
							// drive routes; a saved position of Vector3.zero counts as "none
							// saved".
							case ModelEnum.CATEGORY.VEHICLE:
								buildSlots[i].AddModel(model, false);
								model.transform.parent = transform;
								if (data.currentModelPosition != Vector3.zero)
								{
									model.transform.position = data.currentModelPosition;
								}

								// Creature stuff
								NavMeshAgent vehicleAgent = model.AddComponent<NavMeshAgent>();
								// Acceleration equals top speed, so a vehicle reaches full speed
								// in about one second.
								vehicleAgent.radius = radius;
								vehicleAgent.speed = data.modelGameData.speed;
								vehicleAgent.acceleration = data.modelGameData.speed;
								vehicleAgent.height = cBounds.size.y;
								vehicleAgent.autoBraking = true;
								vehicleAgent.angularSpeed = 200;
								// Values 0 to 49 (the upper bound is exclusive for ints);
								// creatures use 50 to 98, and in Unity a lower value has higher
								// avoidance priority, so vehicles win.
								vehicleAgent.avoidancePriority = UnityEngine.Random.Range(0, 50);

								Vehicle vehicle;

								// Helicopters and planes get FlyingVehicle; every other class gets
								// Vehicle.
								switch (data.modelGameData.vehicleClass)
								{
									case VehicleEnum.VEHICLE_CLASS.HELICOPTER:
									case VehicleEnum.VEHICLE_CLASS.PLANE:
										vehicle = model.AddComponent<FlyingVehicle>();
										break;

									default:
										vehicle = model.AddComponent<Vehicle>();
										break;
								}

								vehicle.VehicleClass = data.modelGameData.vehicleClass;
								vehicle.DoAction(Creature.CreatureAction.IDLE);
								vehicle.Area = activityArea;
								vehicle.ParentBuildSlot = buildSlots[i];
								vehicle.OnRouteComplete += HandleOnVehicleRouteComplete;
								// A stored route means a mission was in progress; it restarts on
								// that route, then the stored sub-route and waypoint are restored,
								// with Time.time minus currentRouteTime as the elapsed time.
								if (data.currentModelRoute != string.Empty)
								{
									StartVehicleMission(data.id, data.currentModelRoute);
									vehicle.SetCurrentRouteProgress(data.currentRouteSubRoute, data.currentRouteWaypoint, Time.time - data.currentRouteTime);
								}
								break;
							// Creatures are parented to the island, as vehicles are, and are
							// limited to the "Ground" navmesh area.
							case ModelEnum.CATEGORY.CREATURE:
								buildSlots[i].AddModel(model, false);
								model.transform.parent = transform;
								// Creature stuff
								NavMeshAgent agent = model.AddComponent<NavMeshAgent>();
								agent.radius = radius;
								agent.speed = data.modelGameData.speed;
								agent.height = cBounds.size.y;
								agent.autoBraking = true;
								// Bit mask with just that area's bit set; area index 3 gives mask
								// 8.
								agent.areaMask = 1 << NavMesh.GetAreaFromName("Ground");
								agent.avoidancePriority = UnityEngine.Random.Range(50, 99);
								// A very high acceleration with a fast turn rate makes creatures
								// start and turn almost at once.
								agent.acceleration = 9000;
								agent.angularSpeed = 1250;

								Creature creature = model.AddComponent<Creature>();
								creature.DoAction(Creature.CreatureAction.IDLE);
								creature.Area = activityArea;
								creature.ParentBuildSlot = buildSlots[i];

								// These three model ids get a BunnyHack component with the values
								// set here, and autoBraking is turned off for them.
								if (data.modelGameData.id == "31019_Squirrel")
								{
									BunnyHack bunny = model.AddComponent<BunnyHack>();
									agent.autoBraking = false;
								}
								if (data.modelGameData.id == "31019_Monkey")
								{
									BunnyHack bunny = model.AddComponent<BunnyHack>();
									bunny.stopSpeed = 26;
									bunny.moveSpeed = 6;
									bunny.moveFrameStart = 13;
									bunny.moveFrameEnd = 24;
									agent.autoBraking = false;
								}
								if (data.modelGameData.id == "31021_Bunny")
								{
									BunnyHack bunny = model.AddComponent<BunnyHack>();
									bunny.stopSpeed = 0;
									bunny.moveSpeed = 24;
									bunny.moveFrameStart = 2;
									bunny.moveFrameEnd = 14;
									agent.autoBraking = false;
								}

								// Restores the saved position and walk target; Vector3.zero is
								// read as "not saved" for both.
								if (data.currentModelPosition != Vector3.zero)
								{
									model.transform.position = data.currentModelPosition;
								}

								if (data.currentModelTargetPosition != Vector3.zero)
								{
									creature.LookAtPosition(data.currentModelTargetPosition);
									creature.SetCurrentDestination(data.currentModelTargetPosition);
								}
								break;
						}
					}
				}
				else
				{
					// The appear sound plays only when an unlocked slot is still inactive, that
					// is, the first time it is shown.
					if (!buildSlots[i].isLocked && !buildSlots[i].gameObject.activeSelf)
					{
						SoundManager.instance.PlaySound(SoundNames.FX_SLOT_APPEAR);
					}
					buildSlots[i].gameObject.SetActive(!buildSlots[i].isLocked);
				}

				// Unlocked, empty slots without a baseplate get a random empty lot unless the slot
				// allows WATER models.
				if (!data.isLocked && !data.isBuildOn && !buildSlots[i].HasBaseplate() && !data.modelsAllowed.Contains("WATER"))
				{
					// Random.Range with ints excludes the upper bound, so this picks a prefab from
					// 1 to 8.
					int topIndex = UnityEngine.Random.Range(1,9);
					GameObject empty = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/BasePlates/EmptyLot_" + topIndex));
					empty.GetComponentInChildren<LODModel>().Init();
					buildSlots[i].AddBaseplate(empty);
				}

				// The collider is added and registered with the hit tester on every update for
				// each slot that has data.
				buildSlots[i].AddBoxCollider();
				microbuildHittest.AddAvoidAble(buildSlots[i].GetComponent<Collider>() as BoxCollider);
			}
		}

		/// <summary>
		/// Syncs obstacles with the data. Static ones come from the scene; dynamic ones are built
		/// here, placed, and hidden, deactivated or auto-cleared according to their flags.
		/// </summary>
		void UpdateObstacles()
		{
			List<ObstacleData> obstaclesdata = islandData.GetAllObstacleData();
			foreach (ObstacleData obs in obstaclesdata)
			{
				Obstacle obstacle = GetObstacle(obs.id);
				// Dynamic obstacles are built only when GetObstacle finds no obstacle with that
				// id.
				if (obs.isDynamic)
				{
					if (obstacle == null)
					{
						GameObject go = new GameObject();
						go.transform.parent = transform;
						go.name = "Obstacle_" + obs.id;
						obstacle = go.AddComponent<Obstacle>();
						obstacle.id = obs.id;
						GameObject model = ModelFactory.Instance.BuildModel(models[obs.modelId], ModelFactory.LOD_LEVEL.HIGH, go);
						go.transform.position = obs.position;
						// A non-zero stored position is used as is; Vector3.zero means a random
						// free spot must be found.
						if (obs.position != Vector3.zero)
						{
							obstacles.Add(obstacle);
						}
						else
						{
							bool found = false;
							// The random spot is searched in the area of a randomly chosen
							// unlocked, built slot; with no such slot, nothing is found and the
							// obstacle is destroyed.
							IEnumerable<BuildSlot> slots = from b in buildSlots where !b.isLocked && b.isBuildOn select b;
							if (slots.Count() > 0)
							{
								IslandArea area = GetArea(slots.RandomElement().areaId);
								int count = 0;
								// Post-increment limits the search to 100 tries (count 0 to 99).
								while (!found && count++ < 100)
								{
									// A candidate is a random point in the area projected onto the
									// island mesh, and it must lie inside the activity area.
									Vector3 point = activityArea.GetIslandMeshPoint(area.GetRandomPosition());
									if (activityArea.IsPositionInsideActivityArea(point))
									{
										go.transform.position = point;
										found = true;
										BoxCollider obstaclecollider = obstacle.GetComponentInChildren<BoxCollider>();
										// The candidate is rejected if the obstacle's box overlaps
										// any slot's box collider.
										for (int i = 0; i < buildSlots.Count; i++)
										{
											BoxCollider slotCol = buildSlots[i].GetComponent<Collider>() as BoxCollider;
											if (slotCol == null)
											{
												Debug.LogWarning("Collider for " + buildSlots[i] + " does not exist");
											}
											if (slotCol != null)
											{
												if (obstaclecollider.bounds.Intersects(slotCol.bounds))
												{
													found = false;
													break;
												}
											}
										}
									}
								}
							}
							// A found position is written back into the data so the obstacle
							// reappears there next time.
							if (found)
							{
								obs.position = go.transform.position;
								obstacles.Add(obstacle);
							}
							else
							{
								// Obstacles without a spot are destroyed and never added to
								// obstacles, so GetObstacle cannot find them.
								obstacle = null;
								Destroy(go);
							}
						}
					}

					if (obstacle != null)
					{
						// Area ids for dynamic obstacles come from position, and the last
						// containing area wins.
						foreach (IslandArea area in areas)
						{
							if (area.IsPointInsideArea(obstacle.transform.position))
							{
								obstacle.areaId = area.id;
							}
						}
					}
				}

				if (obstacle != null)
				{
					// Clickable only when unlocked and the player is allowed to clear it.
					obstacle.isActive = (!obs.isLocked && obs.playerCanClear);
					// Cleared obstacles, and obstacles ready to be cleared, are hidden; only
					// visible ones are registered with the hit tester.
					obstacle.gameObject.SetActive(!(obs.isCleared || obs.isReadyToBeCleared));
					if (obstacle.gameObject.activeSelf)
					{
						microbuildHittest.AddAvoidAble(obstacle.GetComponentInChildren<BoxCollider>());
					}

					// Obstacles marked ready but not cleared finish at once through
					// ClearObstacle's instant path; if the required model is busy, ClearObstacle
					// returns without queueing them.
					if (obs.isReadyToBeCleared && !obs.isCleared)
					{
						ClearObstacle(obstacle.id, true);
					}
				}
			}
		}

		/// <summary>
		/// Decorations are visible and active only when unlocked; their box colliders are added to
		/// the hit tester.
		/// </summary>
		void UpdateDecorations()
		{
			for (int i = 0; i < decorations.Length; i++)
			{
				DecorationData data = islandData.GetDecorationData(decorations[i].id);
				if (data == null)
					continue;

				decorations[i].isActive = !data.isLocked;

				decorations[i].gameObject.SetActive(!data.isLocked);
				BoxCollider[] cols = decorations[i].GetComponentsInChildren<BoxCollider>();
				foreach (BoxCollider col in cols)
				{
					microbuildHittest.AddAvoidAble(col);
				}
			}
		}

		/// <summary>
		/// Exits follow the same unlock rule as decorations.
		/// </summary>
		void UpdateExits()
		{
			for (int i = 0; i < exits.Count; i++)
			{
				ExitData data = islandData.GetExitData(exits[i].id);
				if (data == null)
					continue;

				exits[i].isActive = !data.isLocked;
				exits[i].gameObject.SetActive(!data.isLocked);
			}
		}

		/// <summary>
		/// Brick rewards aimed at a slot spawn in front of it, and those aimed at an obstacle spawn
		/// at its position; rewards aimed at neither stay unawarded here.
		/// </summary>
		void HandleUnawardedAwards()
		{
			List<RewardData> rewards = islandData.GetUnawardedRewards();

			foreach (RewardData reward in rewards)
			{
				if (reward.type == RewardEnum.REWARDTYPE.BRICKS)
				{
					if (reward.rewardTargetBuildSlot != null)
					{
						// Marked as awarded before the bricks spawn, so a later data update does
						// not spawn them again.
						reward.hasBeenAwarded = true;
						SpawnRewardBricks(reward.brickAmount, GetPointInFrontOfBuildslot(reward.rewardTargetBuildSlot));
					}
					else if (reward.rewardTargetObstacle != null)
					{
						reward.hasBeenAwarded = true;
						Obstacle o = GetObstacle(reward.rewardTargetObstacle);
						SpawnRewardBricks(reward.brickAmount, o.transform.position);
					}
				}
			}
		}

		/// <summary>
		/// Handles brick rewards aimed at a celebration decoration, spawning them on the island
		/// surface below the decoration.
		/// </summary>
		void SpawnCelebrationBricks()
		{
			List<RewardData> rewards = islandData.GetUnawardedRewards();

			foreach (RewardData reward in rewards)
			{
				if (reward.type == RewardEnum.REWARDTYPE.BRICKS)
				{
					if (reward.rewardTargetCelebration != null)
					{
						reward.hasBeenAwarded = true;
						Decoration deco = (from d in decorations where d.id == reward.rewardTargetCelebration select d).FirstOrDefault();
						RaycastHit hit;

						// Casts down up to 100 units on the "Island" layer only; the reward is
						// already marked as awarded, so a miss spawns no bricks for it.
						if (Physics.Raycast(deco.GetVisualCenter(), Vector3.down, out hit, 100, 1 << LayerMask.NameToLayer("Island")))
						{
							SpawnRewardBricks(reward.brickAmount, hit.point);
						}
					}
				}
			}
		}

		/// <summary>
		/// Pushes the current slots, obstacles, exits and missions to the panel, if there is one.
		/// </summary>
		void UpdateIngamePanel()
		{
			if (ingamePanel == null)
				return;

			ingamePanel.UpdateBuildSlots(buildSlots, islandData.GetAllBuildSlotData());
			ingamePanel.UpdateObstacles(obstacles, islandData.GetAllObstacleData());
			ingamePanel.UpdateExits(exits, islandData.GetAllExitData());
			ingamePanel.UpdateMissions(islandData.GetAllMissions());
		}

		/// <summary>
		/// Applies a gui command; every command is ignored while input is locked.
		/// </summary>
		public void HandleGui(GuiVO gui)
		{
			if (lockForInput)
				return;

			switch (gui.type)
			{
				// The creature is read before RemoveModel, which detaches the model from the
				// obstacle.
				case GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT:
					Obstacle os = GetObstacle(gui.obstacleId);
					Creature crea = os.HasModel() ? os.model.GetComponent<Creature>() : null;
					if (os.HasModel())
					{
						os.RemoveModel();
					}

					// A queued obstacle takes over the now free model; the creature is sent home
					// only when nothing is waiting.
					if (clearObstacleQue.Count > 0)
					{
						ClearObstacle(clearObstacleQue[0],false);
						clearObstacleQue.RemoveAt(0);
					}
					else
					{
						if (crea != null)
							crea.GoHome();
					}

					break;

				case GuiVO.GUI_TYPE.SELECT_BUILDSLOT:
					BuildslotData data = islandData.GetBuildSlotData(gui.buildSlotId);
					HandleBuildslotClicked(data);
					break;
				// The camera flies only when it is not already in AREA mode for the obstacle's
				// area.
				case GuiVO.GUI_TYPE.CLEAR_OBSTACLE:
					Obstacle obs = GetObstacle(gui.obstacleId);
					if (currentMode != IslandEnum.MODE.AREA || currentArea.id != obs.areaId)
					{
						IslandArea area = GetArea(obs.areaId);
						currentArea = area;
						cameraHolder.FlyToArea(area, obs.transform.position);
						SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_IN);
					}
					ClearObstacle(gui.obstacleId,false);
					break;
				// Forcing MODEL needs selectedBuildSlot to be set, because SetMode reads its id.
				case GuiVO.GUI_TYPE.CLEAR:
					SetMode(IslandEnum.MODE.MODEL, true);
					break;
				case GuiVO.GUI_TYPE.START_MOVE:
					StartVehicleMission(gui.buildSlotId);
					break;
				// Only the restricted (zoomed-in) camera can go back to the overview rail.
				case GuiVO.GUI_TYPE.BACK:
					if (cameraHolder.state == CameraHolder.CAMERA_STATE.RESTRICTED)
					{
						SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_OUT);
						selectedBuildSlot = null;
						cameraHolder.FlyToRail();
						SetMode(IslandEnum.MODE.OVERVIEW);
					}
					break;
				// The microbuild leaves the list before its object is destroyed, so GetMicrobuild
				// can no longer return it.
				case GuiVO.GUI_TYPE.REMOVE_MICRO_BUILD:
					MicroBuildSlot slot = GetMicrobuild(gui.microbuildId);
					microbuilds.Remove(slot);
					Destroy(slot.gameObject);
					break;
			}
		}

		/// <summary>
		/// Selects a slot from its data, flies to its area if needed, centres on the model or the
		/// empty slot, and enters MODEL mode.
		/// </summary>
		void HandleBuildslotClicked(BuildslotData data)
		{
			selectedBuildSlot = GetBuildSlot(data.id);

			SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_IN);
			// The fly happens only when leaving another mode or another area, and the pan below
			// runs in every case.
			if (currentMode != IslandEnum.MODE.AREA || currentArea.id != selectedBuildSlot.areaId)
			{
				IslandArea area = GetArea(selectedBuildSlot.areaId);
				currentArea = area;
				cameraHolder.FlyToArea(area, selectedBuildSlot.transform.position);
			}

			if (selectedBuildSlot.HasModel())
			{
				cameraHolder.MoveToAreaPos(selectedBuildSlot.model.transform.position);
			}
			else
			{
				cameraHolder.MoveToAreaPos(selectedBuildSlot.transform.position);
			}

			// A creature model switches to its attend action and faces the camera.
			if (selectedBuildSlot.HasModel() && data.modelGameData.category == ModelEnum.CATEGORY.CREATURE)
			{
				Creature creature = selectedBuildSlot.model.GetComponent<Creature>();
				if (creature != null)
				{
					creature.DoAction(Creature.CreatureAction.ATTEND);

					creature.LookAtPosition(cameraHolder.mainCamera.transform.position);
				}
			}
			SetMode(IslandEnum.MODE.MODEL, true);
		}

		/// <summary>
		/// Sends the creatures of the slot named by gui.buildSlotId toward the microbuild named by
		/// gui.microbuildId; an empty slot id does nothing.
		/// </summary>
		public void CelebrateMicrobuild(GuiVO gui)
		{
            if (gui.buildSlotId == string.Empty)
			{
				return;
			}
            BuildSlot slot = GetBuildSlot(gui.buildSlotId);
            // Creatures are looked up under the slot's model first, then under the whole slot if
            // the model has none.
            Creature[] creatures = slot.model.GetComponentsInChildren<Creature>();
			if (creatures.Length == 0)
			{
			    creatures = slot.GetComponentsInChildren<Creature>();
			}
			MicroBuildSlot microbuild = GetMicrobuild(gui.microbuildId);
			for (int i = 0; i < creatures.Length; i++)
			{
				Creature creature = creatures[i];
                // Each creature aims at the point on the microbuild's box nearest to it.
                Vector3 target = (microbuild.GetComponent<Collider>() as BoxCollider).ClosestPointOnBounds(creature.transform.position);
                Vector3 outbound = target - creature.transform.position;
				// The target is pulled back by the agent radius; creature at (0,0,0), nearest
				// point (10,0,0) and radius 2 give a destination of (8,0,0).
				outbound -= outbound.normalized * creature.GetNavMeshAgenRadius();
				creature.SetCurrentDestination(creature.transform.position + outbound);
			}
		}

		/// <summary>
		/// Starts clearing an obstacle with its required model, using that model's smash action or,
		/// when instantComplete is true, finishing at once.
		/// </summary>
		void ClearObstacle(string obstacleId, bool instantComplete = false)
		{
			ObstacleData data = islandData.GetObstacleData(obstacleId);
			Obstacle obs = GetObstacle(obstacleId);
			LegoModelVO itemVO = models[data.modelRequired];
			// If any obstacle's currentClearingModel already equals the required model, this
			// obstacle is queued once, unless it is ready to be cleared, and nothing else happens.
			if (obstacles.Count(o => o.currentClearingModel == data.modelRequired) > 0)
			{
				if (!clearObstacleQue.Contains(obstacleId) && !data.isReadyToBeCleared)
				{
					clearObstacleQue.Add(obstacleId);
				}

				return;
			}
			
			// Deactivated first so further clicks do not start another clearing.
			obs.isActive = false;
			GameObject model;
			Creature creat;
			// A built slot holding the required model lends that model; otherwise a fresh model is
			// built.
			IEnumerable<BuildslotData> candidates = from b in islandData.GetAllBuildSlotData() where b.isBuildOn && b.modelGameData.id == data.modelRequired select b;

			if (candidates.Count() > 0)
			{
				BuildslotData slot = candidates.First();
				// The borrowed model must have a Creature; its navigation agent is turned off
				// while it works on the obstacle.
				model = GetBuildSlot(slot.id).model;
				creat = model.GetComponent<Creature>();
				creat.DisableNavMeshAgent();

				obs.AddModel(model, itemVO.id, false);
				// A borrowed vehicle's slot is marked as no longer moving.
				Vehicle vehicle = model.GetComponent<Vehicle>();
				if (vehicle != null)
				{
					slot.isMoving = false;
				}
				// A borrowed model grows in and stays idle afterwards; a fresh model grows and
				// shrinks on both ends.
				creat.SmashAppearBehaviour = Creature.ESmashBehaviourType.GROWSHRINK;
				creat.SmashDisappearBehaviour = Creature.ESmashBehaviourType.IDLE;
			}
			else
			{
				// The fresh model gets a stationary agent (speed 0) and a Creature or Vehicle
				// according to its category.
				model = ModelFactory.Instance.BuildModel(itemVO,ModelFactory.LOD_LEVEL.HIGH);
				model.transform.parent = this.transform;
				obs.AddModel(model, itemVO.id, true);
				
				NavMeshAgent agent = model.AddComponent<NavMeshAgent>();
				agent.radius = 3;
				agent.speed = 0;
				agent.height = 3;
				agent.autoBraking = true;

				if (itemVO.modelGameData.category == ModelEnum.CATEGORY.CREATURE)
				{
					creat = model.AddComponent<Creature>();
				}
				else
				{
					creat = model.AddComponent<Vehicle>();
				}
				creat.Area = activityArea;
				creat.SmashAppearBehaviour = Creature.ESmashBehaviourType.GROWSHRINK;
				creat.SmashDisappearBehaviour = Creature.ESmashBehaviourType.GROWSHRINK;
			}
			// LOD bounds are recalculated because the model has just been moved.
			LODGroup lod = model.GetComponent<LODGroup>();
			if (lod != null)
			{
				lod.RecalculateBounds();
			}
			// The smash loop sound starts here and is stopped in HandleSmashComplete.
			if (!instantComplete)
			{
				SoundManager.instance.PlayLoop(SoundNames.GetModelSoundId(itemVO.modelGameData.id, "smash"));
				creat.OnSmashComplete += HandleSmashComplete;
				creat.DoAction(Creature.CreatureAction.SMASH, obstacleId, obs);
			}
			else
			{
				// With instantComplete, the completion handler runs directly, without any smash
				// action.
				HandleSmashComplete(creat, obstacleId);
			}
		}

		/// <summary>
		/// Ends a clearing, whether called by the creature's OnSmashComplete event or directly by
		/// ClearObstacle.
		/// </summary>
		public void HandleSmashComplete(Creature creature, string obstacleId)
		{
			// Unsubscribed first so the same creature's next smash does not call this twice.
			creature.OnSmashComplete -= HandleSmashComplete;
			ObstacleData data = islandData.GetObstacleData(obstacleId);
			// The sound is stopped only when the obstacle data and its required model are known.
			if (models != null && data != null && models.ContainsKey(data.modelRequired))
			{
				LegoModelVO itemVO = models[data.modelRequired];
				SoundManager.instance.StopSound(SoundNames.GetModelSoundId(itemVO.modelGameData.id, "smash"));
			}

			// Listeners get the obstacle id and an empty model id; the creature then turns to the
			// camera.
			if (obstacleId != string.Empty)
			{
				Obstacle obs = GetObstacle(obstacleId);

				if (OnClearObstacle != null)
				{
					OnClearObstacle(obstacleId, string.Empty);
				}

				creature.DoAction(Creature.CreatureAction.ATTEND);
				creature.LookAtPosition(cameraHolder.mainCamera.transform.position);
			}
		}

		/// <summary>
		/// Player-started mission on a random route; the model's start sound plays afterwards.
		/// </summary>
		void StartVehicleMission(string slotId)
		{
			StartVehicleMission(slotId, string.Empty);

			BuildslotData data = islandData.GetBuildSlotData(slotId);
			PlaySound(SoundNames.GetModelSoundId(data.modelGameData.id, "start"));
		}

		/// <summary>
		/// Sends a slot's vehicle on a route from any of the slot's activities; an empty routeId
		/// picks a random route matching the vehicle's class.
		/// </summary>
		void StartVehicleMission(string slotId, string routeId)
		{
			BuildslotData slotData = islandData.GetBuildSlotData(slotId);

			// A slot with no activities starts nothing and stays in its current moving state.
			if (slotData.activityIds.Count() == 0)
				return;
			
			List<RouteData> allRoutes = new List<RouteData>();
			foreach (string actid in slotData.activityIds)
			{
				allRoutes.AddRange(islandData.GetActivityData(actid).GetAllRoutes());
			}

			// Marked as moving before the route is chosen, so Update starts tracking progress from
			// the next frame.
			slotData.isMoving = true;

			RouteData route = allRoutes.Where(r => r.vehicleClass == slotData.modelGameData.vehicleClass).RandomElement();

			// A given routeId replaces the random choice; First throws if no route has that id.
			if (routeId != string.Empty)
			{
				route = allRoutes.Where(r => r.id == routeId).First();
			}

			// The slot's model must have a Vehicle; the route's network id must match a road
			// network in the scene.
			Vehicle vehicle = GetBuildSlot(slotId).model.GetComponent<Vehicle>();
			vehicle.StartDriveMission(GetRoadNetwork(route.network), route);
			if (OnVehicleMoveMissionStart != null)
			{
				OnVehicleMoveMissionStart(slotData.id);
			}

			// Forced so listeners get OnChangeMode again and can show the moving state.
			SetMode(currentMode, true);
		}

		/// <summary>
		/// Clears the route state, so Update stops copying progress and UpdateBuildslots does not
		/// resume the route.
		/// </summary>
		void HandleOnVehicleRouteComplete(Vehicle vehicle)
		{
			string slotId = vehicle.ParentBuildSlot.id;
			BuildslotData slotData = islandData.GetBuildSlotData(slotId);
			slotData.isMoving = false;
			slotData.moveMissionComplete = true;
			slotData.currentRouteProgress = 0;
			slotData.currentModelRoute = string.Empty;
		}

		/// <summary>
		/// Animates a batch of clicked bricks one after another; each brick finishes in
		/// OnRewardBrickAnimComplete.
		/// </summary>
		IEnumerator PickupRewardBricks(List<RewardBrick> bricks)
		{
			float delay = 0.0f;
			float popinterval = 0.06f;
			// Bricks are taken from the front of the batch list, not from rewardBricks.
			while (bricks.Count > 0)
			{
				RewardBrick rb = bricks[0];
				bricks.RemoveAt(0);
				// Bricks already collected, for example by an earlier click whose animation is
				// still running, are skipped.
				if (rb.hasBeenCollected)
				{
					continue;
				}
				rb.hasBeenCollected = true;
				SoundManager.instance.PlaySound(SoundNames.FX_BRICK_REWARD_FLY_RANDOM);
				Vector3 opos = rb.transform.position;
				// Rises 4 units over 0.3 s, then pulses to 1.4× and 1.2× of the scale it had when
				// this step began.
				Vector3 dpos = opos + (Vector3.up * 4);
				iTween.MoveTo(rb.gameObject, iTween.Hash("position", dpos, "time", 0.3f));
				iTween.ScaleTo(rb.gameObject, iTween.Hash("scale", rb.transform.localScale * 1.4f, "time", 0.05f, "delay", 0.3f));
				iTween.ScaleTo(rb.gameObject, iTween.Hash("scale", rb.transform.localScale * 1.2f, "time", 0.05f, "delay", 0.4f));
				// Completion runs 0.5 s later, after the rise and both pulses.
				StartCoroutine(OnRewardBrickAnimComplete(rb, 0.5f));
				// A 0.06 s gap staggers the bricks; five bricks start over 0.24 s.
				yield return new WaitForSeconds(popinterval);
			}
		}

		/// <summary>
		/// Replaces the brick with a pickup effect, credits it, and removes the effect 0.3 s later.
		/// </summary>
		IEnumerator OnRewardBrickAnimComplete(RewardBrick item, float delay)
		{
			yield return new WaitForSeconds(delay);
			GameObject pop = GameObject.Instantiate(Resources.Load("Prefabs/BrickPickup")) as GameObject;
			pop.transform.position = item.transform.position;
			SoundManager.instance.PlaySound(SoundNames.FX_BRICK_REWARD_END_RANDOM);
			Destroy(item.gameObject);

			// Each brick is reported as a reward of 1.
			if (OnClickBrick != null)
			{
				OnClickBrick(1);
			}

			rewardBricks.Remove(item);
			yield return new WaitForSeconds(0.3f);
			Destroy(pop);
			// Runs after each brick so a slot's yield resets as soon as its last brick is gone.
			CheckIfAllYieldRewardsCollected();
		}

		/// <summary>
		/// Turns off the current microbuild's moveable state and its visuals, and destroys every
		/// range marker; does nothing when none is current.
		/// </summary>
		void ClearMicroBuildSelection()
		{
			if (null != currentMicroBuild)
			{
				currentMicroBuild.RemoveDragVisuals();
				currentMicroBuild.StopJumpAnim();
				currentMicroBuild.moveable = false;
				currentMicroBuild = null;
				RemoveMissionRangeVisual();
			}
		}

		/// <summary>
		/// Ignored while input is locked or when there is no main camera.
		/// </summary>
		public void HandleInput(InputVO input)
		{
			if (lockForInput || !Camera.main)
				return;

			switch (input.type)
			{
				// On press, slots under the pointer get TouchDown and a hit microbuild stores its
				// drag offset, unless a reward brick is nearby.
				case InputVO.INPUT_TYPE.DOWN:
					List<RewardBrick> clickBricks = new List<RewardBrick>();
					bool hasRewardBricksCloseToClick = false;
					// Any brick within 100 screen pixels gives the gesture to brick pickup; the
					// cast to Vector2 drops the depth value.
					foreach (RewardBrick rb in rewardBricks)
					{
						Vector2 cp = cameraHolder.mainCamera.WorldToScreenPoint(rb.transform.position);
						if (Vector2.Distance(cp, input.posititon) < 100)
						{
							hasRewardBricksCloseToClick = true;
							break;
						}
					}
					// Slot touch feedback happens only in the restricted camera state.
					if (cameraHolder.state == CameraHolder.CAMERA_STATE.RESTRICTED && !hasRewardBricksCloseToClick)
					{
						Ray ray = Camera.main.ScreenPointToRay(input.posititon);
						RaycastHit[] hits = Physics.RaycastAll(ray);
						for (int i = 0; i < hits.Length; i++)
						{
							var click = hits[i].collider.gameObject.GetComponent<BuildSlotClickeable>();
							if (!click)
							{
								//do extra check for microbuilds, we need to click on them too.
								MicroBuildSlot mb = hits[i].collider.gameObject.GetComponent<MicroBuildSlot>();
								if (!mb)
								{
									continue;
								}
								// The offset is recorded without selecting the microbuild;
								// selection happens on CLICK.
								Vector2 screenobjpos = Camera.main.WorldToScreenPoint(mb.transform.position);
								microbuildDragOffset = input.posititon - screenobjpos;
								continue;
							}
							BuildSlot bs = click.parentSlot;
							if (bs != null)
							{
								bs.TouchDown();
							}
						}
					}
					break;
				// On a tap, nearby reward bricks are collected first and the tap ends there;
				// otherwise the tap may pick an area, slot, creature or obstacle.
				case InputVO.INPUT_TYPE.CLICK:
					List<RewardBrick> bricks = new List<RewardBrick>();
					foreach (RewardBrick rb in rewardBricks)
					{
						Vector2 cp = cameraHolder.mainCamera.WorldToScreenPoint(rb.transform.position);
						if (Vector2.Distance(cp, input.posititon) < 100)
						{
							bricks.Add(rb);
						}
					}

					// Every brick within 100 screen pixels is picked up together.
					if (bricks.Count > 0)
					{
						StartCoroutine(PickupRewardBricks(bricks));
						return;
					}

					Ray clickRay = Camera.main.ScreenPointToRay(input.posititon);
					RaycastHit[] clickHits = Physics.RaycastAll(clickRay);

					// switch to areamode
					if (cameraHolder.state == CameraHolder.CAMERA_STATE.RAIL)
					{
						// RaycastAll returns hits in no set order, so the nearest IslandArea is
						// found by comparing distances.
						IslandArea closestArea = null;
						float dist = float.MaxValue;
						RaycastHit closestHit = new RaycastHit();
						for (int i = 0; i < clickHits.Length; i++)
						{
							RaycastHit rh = clickHits[i];
							IslandArea area = rh.collider.gameObject.GetComponent<IslandArea>();
							if (area != null)
							{
								if (rh.distance < dist)
								{
									closestHit = rh;
									dist = rh.distance;
									closestArea = area;
								}
							}
						}

						if (closestArea != null)
						{
							// Changing to another area drops the current microbuild selection.
							if (currentArea != closestArea)
							{
								ClearMicroBuildSelection();
							}
							SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_IN);
							currentArea = closestArea;
							cameraHolder.FlyToArea(closestArea, closestArea.GetBasePlanePos(clickRay));
							SetMode(IslandEnum.MODE.AREA);
						}
					}
					else if (cameraHolder.state == CameraHolder.CAMERA_STATE.RESTRICTED ||
						 cameraHolder.state == CameraHolder.CAMERA_STATE.FREE)
					{
						// The first hit in RaycastAll order that resolves to a slot or a creature
						// ends the loop; obstacle hits do not end it.
						for (int i = 0; i < clickHits.Length; i++)
						{
							RaycastHit rh = clickHits[i];
							BuildSlot bs = null;
							// A hit resolves to a slot through BuildSlotClickeable's parentSlot, a
							// BuildSlot on the collider itself, or a MicroBuildSlot.
							var click = rh.collider.gameObject.GetComponent<BuildSlotClickeable>();
							if (!click)
							{
								bs = rh.collider.gameObject.GetComponent<BuildSlot>();
								if (!bs)
								{
									//do extra check for microbuilds, we need to click on them too.
									MicroBuildSlot mb = rh.collider.gameObject.GetComponent<MicroBuildSlot>();
									if (mb)
									{
										bs = mb;
									}
								}
							}
							else
							{
								bs = click.parentSlot;
							}

							if (bs != null)
							{
								bs.TouchRelease();
								// A microbuild is reselected even when already selected, which
								// rebuilds its crosshair and range marker.
								if (bs != selectedBuildSlot || selectedBuildSlot is MicroBuildSlot)
								{

									SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_IN);
									if (bs.areaId != currentArea.id)
									{
										cameraHolder.FlyToArea(GetArea(bs.areaId), bs.transform.position);
										currentArea = GetArea(bs.areaId);
									}
									cameraHolder.MoveToAreaPos(bs.transform.position);
									selectedBuildSlot = bs;
									// Clears the previous microbuild before this one becomes
									// moveable, so only one shows drag visuals.
									if (selectedBuildSlot is MicroBuildSlot)
									{
										ClearMicroBuildSelection();
									}
									//if the selected build slot is a microbuild set it to moveable.
									if (selectedBuildSlot is MicroBuildSlot)
									{
										MicroBuildSlot micro = selectedBuildSlot as MicroBuildSlot;
										micro.moveable = true;
										if (placeMicrobuildPrefab != null)
										{
											GameObject go = GameObject.Instantiate(placeMicrobuildPrefab);
											micro.AddCrosshair(go);
										}

										AddMissionRangeVisual(micro.modelGameData.id);
										currentMicroBuild = micro;


									}
									else if (selectedBuildSlot.isBuildOn)
									{
										// Only built slots whose model is a building play the
										// activity sound.
										BuildslotData data = islandData.GetBuildSlotData(selectedBuildSlot.id);
										if (data.isBuildOn)
										{
											if (data.modelGameData.category == ModelEnum.CATEGORY.BUILDING)
											{
												PlaySound(SoundNames.FX_HOUSE_ACTIVITY_RANDOM);
											}
										}
									}
								}

								SetMode(IslandEnum.MODE.MODEL, true);
								break;
							}
							// A creature hit selects its parent slot, turns the creature to the
							// camera and plays its select sound if its category is CREATURE.
							Creature creature = rh.collider.gameObject.GetComponent<Creature>();
							if (creature != null)
							{
								SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_IN);
								cameraHolder.MoveToAreaPos(creature.transform.position);
								creature.DoAction(Creature.CreatureAction.ATTEND);

								creature.LookAtPosition(cameraHolder.mainCamera.transform.position);
								ModelGameData mgd = islandData.GetBuildSlotData(creature.ParentBuildSlot.id).modelGameData;
								string id = mgd.id;
								if (mgd.category == ModelEnum.CATEGORY.CREATURE)
								{
									LegoModelVO item = models[id];
									PlaySound(item.GetSoundId("select"));
								}


								selectedBuildSlot = creature.ParentBuildSlot;
								SetMode(IslandEnum.MODE.MODEL, true);

								break;
							}

							// Obstacles are found on the parent of the hit collider; an active one
							// starts clearing, an inactive one raises OnClearInactive.
							if (rh.collider.gameObject.transform.parent != null)
							{
								Obstacle obstacle = rh.collider.gameObject.transform.parent.GetComponent<Obstacle>();
								if (obstacle != null)
								{
									if (obstacle.isActive)
									{
										ClearObstacle(obstacle.id, false);
										if (OnClearObstacleBegin != null)
										{
											OnClearObstacleBegin(obstacle.id);
										}
									}
									else
									{
										if (OnClearInactive != null)
										{
											OnClearInactive(obstacle.id);
										}
									}
								}
							}
						}
					}

					break;

				// Dragging rotates the camera on the rail, moves a grabbed microbuild, or pans the
				// camera.
				case InputVO.INPUT_TYPE.DRAG:

					if (cameraHolder.state == CameraHolder.CAMERA_STATE.RAIL)
					{
						Vector2 refe = new Vector2(Screen.width / 2, Screen.height / 2);
						// The direction comes from the turn between the screen centre and the
						// pointer's move; centre (500,500), pointer (600,500), moved to (600,510):
						// isClockwise is true, so f is negative.
						float f = input.relativeDelta.magnitude * (isClockwise(refe, input.posititon, input.posititon + input.delta) ? -1 : 1);
						cameraHolder.MoveAlongRail(f);
					}
					else if (cameraHolder.state == CameraHolder.CAMERA_STATE.FREE ||
					    cameraHolder.state == CameraHolder.CAMERA_STATE.RESTRICTED)
					{
						Ray ray = Camera.main.ScreenPointToRay(input.posititon);
						// A microbuild can be grabbed only while the whole drag is still under 25
						// pixels, so a longer drag pans instead.
						if (!dragMicroBuild)
						{
							if (input.totalDelta.magnitude < 25f)
							{
								// A sphere cast of radius 3 is easier to hit than a ray; among the
								// moveable microbuilds hit, the last one wins.
								RaycastHit[] dragHits = Physics.SphereCastAll(ray, 3);
								for (int i = 0; i < dragHits.Length; i++)
								{
									MicroBuildSlot slot = dragHits[i].collider.gameObject.GetComponent<MicroBuildSlot>();
									if (slot != null && slot.moveable)
									{
										slot.StopJumpAnim();
										dragMicroBuild = true;
										currentMicroBuild = slot;
										// The hit tester takes the microbuild's bounds and
										// position and stops avoiding its own collider so it does
										// not block itself.
										microbuildHittest.SetBoxCollider(currentMicroBuild.gameObject.GetComponent<Collider>().bounds);
										microbuildHittest.transform.position = currentMicroBuild.transform.position;
										microbuildHittest.RemoveAvoidAble(currentMicroBuild.GetComponent<Collider>() as BoxCollider);
									}
								}
							}
						}

						if (dragMicroBuild)
						{
							// Debug-only ray marking where the raw pointer hits the island.
							Debug.DrawRay(activityArea.GetIslandMeshPoint(ray), Vector3.up*5, Color.blue, 1, false);
							// The stored press offset keeps the model where the finger first
							// touched it.
							ray = Camera.main.ScreenPointToRay(input.posititon - microbuildDragOffset);
							microbuildHittest.MoveToPoint(activityArea.GetIslandMeshPoint(ray));
							// The model jumps to the last position where the hit tester found no
							// overlap.
							currentMicroBuild.transform.position = microbuildHittest.lastOkPos;
							if (OnMoveMicroBuild != null)
							{
								OnMoveMicroBuild(currentMicroBuild.id);
							}
						}
						else
						{
							// Panning releases a selected non-vehicle creature back to idle and
							// returns to AREA mode.
							if (selectedBuildSlot != null && selectedBuildSlot.HasModel() && selectedBuildSlot.model.GetComponent<Creature>() != null && selectedBuildSlot.model.GetComponent<Vehicle>() == null)
							{
								selectedBuildSlot.model.GetComponent<Creature>().DoAction(Creature.CreatureAction.IDLE);
							}
							SetMode(IslandEnum.MODE.AREA);
							cameraHolder.MoveBy(input.posititon, input.delta);
						}
					}

					// On release, the dragged microbuild's collider is added back so other drags
					// avoid it.
					if (input.onUp)
					{
						if (dragMicroBuild)
						{
							microbuildHittest.AddAvoidAble(currentMicroBuild.GetComponent<Collider>() as BoxCollider);
						}

						dragMicroBuild = false;
					}
					break;

				// Zoom in on the rail enters an area; in area view, zoom adjusts distance or
				// returns to the rail.
				case InputVO.INPUT_TYPE.ZOOM:

					if (cameraHolder.state == CameraHolder.CAMERA_STATE.RAIL)
					{
						if (input.zoomDelta > 0)
						{
							// Picks the area whose right axis is closest in angle to the camera's
							// forward; the 360 start lets any area qualify.
							IslandArea closestArea = null;
							float closestAngle = 360;
							for (int i = 0; i < areas.Length; i++)
							{
								float a = Vector3.Angle(cameraHolder.mainCamera.transform.forward, areas[i].transform.right);
								if (a < closestAngle)
								{
									closestArea = areas[i];
									closestAngle = a;
								}
							}

							SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_IN);
							currentArea = closestArea;
							// The camera flies to the centre of the chosen area's collider bounds.
							cameraHolder.FlyToArea(currentArea, currentArea.GetComponent<Collider>().bounds.center);
							SetMode(IslandEnum.MODE.AREA);
						}
					}
					else if (cameraHolder.state == CameraHolder.CAMERA_STATE.FREE ||
						 cameraHolder.state == CameraHolder.CAMERA_STATE.RESTRICTED)
					{
						//reset breath animation
						if (selectedBuildSlot != null && selectedBuildSlot.HasModel() && selectedBuildSlot.model.GetComponent<Creature>() != null && selectedBuildSlot.model.GetComponent<Vehicle>() == null)
						{
							selectedBuildSlot.model.GetComponent<Creature>().DoAction(Creature.CreatureAction.IDLE);
						}
						// Zooming drops the selection and returns to AREA mode before changing
						// zoom.
						selectedBuildSlot = null;
						SetMode(IslandEnum.MODE.AREA);

						// Zooming out when already past 98% of the zoom range goes back to the
						// rail overview.
						if (cameraHolder.GetZoomLevel() > 0.98 && input.zoomDelta < 0)
						{
							SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_OUT);
							cameraHolder.FlyToRail();
							SetMode(IslandEnum.MODE.OVERVIEW);
						}
						else
						{
							// The pinch value is scaled down by 8, so a delta of 4 adjusts zoom by
							// 0.5.
							cameraHolder.AdjustZoom(input.zoomDelta / 8f);
						}
					}


					break;
			}
		}

		// CW positive
		bool isClockwise(Vector2 a, Vector2 b, Vector2 c)
		{
			// Sign of the 2D cross product (b−a)×(c−a); a=(0,0), b=(1,0), c=(1,1) gives 1, so
			// true.
			return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) > 0;
		}

		/// <summary>
		/// Collects every ground brick at once without animation, credits 1 per brick, and starts a
		/// new list.
		/// </summary>
		public void CollectRemainingRewardBricks()
		{
			foreach (RewardBrick rb in rewardBricks)
			{
				rb.hasBeenCollected = true;
				iTween.Stop(rb.gameObject);
				Destroy(rb.gameObject);

				if (OnClickBrick != null)
				{
					OnClickBrick(1);
				}
			}
			// The yield check runs while rewardBricks still holds the bricks, each now marked as
			// collected.
			CheckIfAllYieldRewardsCollected();
			rewardBricks = new List<RewardBrick>();
		}

		/// <summary>
		/// Keys are gathered first because removing from a Dictionary during enumeration throws.
		/// </summary>
		void CheckIfAllYieldRewardsCollected()
		{
			List<string> removalqueue = new List<string>();
			foreach (KeyValuePair<string, List<RewardBrick>> keyvalue in buildslotYields)
			{
				// A slot counts as done when none of its yield bricks remain uncollected.
				if (keyvalue.Value.Where(f => !f.hasBeenCollected).Count() == 0)
				{
					removalqueue.Add(keyvalue.Key);
				}
			}
			foreach (string key in removalqueue)
			{
				buildslotYields.Remove(key);
				islandData.GetBuildSlotData(key).ResetYield();
			}
		}

		/// <summary>
		/// Looks for the first active, uncompleted mission whose first goal asks for this
		/// microbuild model on a built slot.
		/// </summary>
		bool AddMissionRangeVisual(string microbuildId)
		{
			List<MissionData> missions = islandData.GetAllMissions();
			for (int i = 0; i < missions.Count; i++)
			{
				MissionData mission = missions[i];
				if (mission.isActive && !mission.isCompleted)
				{
					// Only the first goal of each mission is considered.
					GoalData goal = mission.goals[0];
					BuildslotData slotdata = islandData.GetBuildSlotData(goal.slotId);
					if (goal.type == GoalEnum.GOALTYPE.MICROBUILDS && microbuildId == goal.microbuildRequired && slotdata != null && slotdata.isBuildOn)
					{
						// The marker is added only for building slots, but any match returns true.
						if (slotdata.modelGameData.category == ModelEnum.CATEGORY.BUILDING)
						{
							GameObject go = GameObject.Instantiate(placeMicrobuildDistancePrefab);
							go.transform.parent = GetBuildSlot(slotdata.id).transform;
							go.transform.localPosition = Vector3.zero;
							microbuildDistanceGameObjects.Add(go);
						}
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Destroys every marker and starts a new list.
		/// </summary>
		void RemoveMissionRangeVisual()
		{
			foreach (GameObject go in microbuildDistanceGameObjects)
			{
				Destroy(go);
			}

			microbuildDistanceGameObjects = new List<GameObject>();
		}

		/// <summary>
		/// Copies each moving vehicle's route progress into its slot data every frame, so saved
		/// progress stays current.
		/// </summary>
		protected override void Update()
		{

			base.Update();
			// Nothing runs before ShowIsland has supplied data.
			if (islandData == null)
				return;

			for (int i = 0; i < buildSlots.Count; i++)
			{
				if(buildSlots[i].isBuildOn)
				{
					BuildslotData data = islandData.GetBuildSlotData(buildSlots[i].id);
					if (data.modelGameData.category == ModelEnum.CATEGORY.VEHICLE && data.isMoving)
					{
						Vehicle vehicle = buildSlots[i].model.GetComponent<Vehicle>();
						data.currentRouteProgress = vehicle.GetCurrentRouteProgress();
					}
				}
			}

			// Debug shortcut for listeners.
			if (Input.GetKeyDown(KeyCode.P) && OnDebugButtonClicked != null)
			{
				OnDebugButtonClicked("planes");
			}
		}

		/// <summary>
		/// Returns a point beside a slot, used to place reward bricks.
		/// </summary>
		Vector3 GetPointInFrontOfBuildslot(string id)
		{
			BuildSlot slot = GetBuildSlot(id);
			// Starts from the model when the slot is built, since vehicles and creatures may have
			// moved away.
			Vector3 pos = slot.isBuildOn ? slot.model.transform.position : slot.transform.position;
			IslandArea area = GetArea(slot.areaId);
			// Offset along the area's local left by the slot box's horizontal half-diagonal;
			// extents 3 and 4 move the point 5 units.
			return pos + (area.transform.TransformDirection(Vector3.left) * new Vector2(slot.GetComponent<Collider>().bounds.extents.x, slot.GetComponent<Collider>().bounds.extents.z).magnitude);
		}

		/// <summary>
		/// Spawns bricks at a slot or an obstacle; the two checks are separate, not else-if.
		/// </summary>
		public void HandleSpawnRewardBrick(RewardVO rewVo)
		{
			if (rewVo.type == RewardVO.SPAWN_TYPE.BUILDSLOT)
			{
				SpawnRewardBricks(rewVo.amount, GetPointInFrontOfBuildslot(rewVo.id));
			}
			if (rewVo.type == RewardVO.SPAWN_TYPE.OBSTACLE)
			{
				Obstacle os = GetObstacle(rewVo.id);
				SpawnRewardBricks(rewVo.amount, os.transform.position);
			}
		}

		/// <summary>
		/// Spawns the slot's full yield (yieldMax bricks) tagged with its id, but not while a yield
		/// for that slot is still on the ground.
		/// </summary>
		void SpawnBuildslotYieldReward(string id)
		{
			if (buildslotYields.ContainsKey(id))
				return;

			BuildslotData bd = islandData.GetBuildSlotData(id);
			SpawnRewardBricks(bd.modelGameData.yieldMax, GetPointInFrontOfBuildslot(id),id);
		}

		/// <summary>
		/// Raised 1 unit above the given point before the spawn coroutine starts.
		/// </summary>
		public void SpawnRewardBricks(int amount, Vector3 pos, string id = "")
		{
			pos.y++;
			StartCoroutine(ESpawnRewardBrick(amount, pos,id));
		}

		/// <summary>
		/// Spawns the bricks one by one around a point; if an id is given, the whole batch is
		/// recorded as that slot's yield once spawning ends.
		/// </summary>
		IEnumerator ESpawnRewardBrick(int amount, Vector3 pos, string id)
		{
			Vector3 offset = Vector3.left;
			List<RewardBrick> newRewards = new List<RewardBrick>();
			List<GameObject> fxCleanup = new List<GameObject>();
			float delay = 0.0f;
			int i = 0;
			while (i < amount)
			{
				GameObject brick = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/RewardBrick"));
				brick.transform.parent = this.transform;
				brick.name = "RewardBrick";
				// Random yaw times 3 to 9 units along the left axis, giving a ring of spawn points
				// around pos.
				Vector3 ran = (Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0) * (offset * UnityEngine.Random.Range(3, 10)));
				brick.transform.position = pos + ran;
				brick.transform.Rotate(Vector3.up, UnityEngine.Random.Range(0, 360));
				RewardBrick rewardBrick = brick.AddComponent<RewardBrick>();

				// Each brick waits 0.1 to 0.3 s before the next one spawns.
				delay = UnityEngine.Random.Range(0.1f, 0.3f);

				GameObject fx = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/BrickAppear"));
				fx.transform.position = pos + ran;
				SoundManager.instance.PlaySound(SoundNames.FX_BRICK_REWARD_APPEAR_RANDOM);

				Vector3 endscl = brick.transform.localScale;
				Vector3 uppos = pos + ran + Vector3.up * 10;
				// Starts at a tenth of its scale, jumps 10 units up and back, and grows to 1.2×
				// before settling at full size.
				rewardBrick.transform.localScale = endscl * 0.1f;
				iTween.MoveTo(rewardBrick.gameObject, iTween.Hash("position", uppos, "time", 0.2f, "delay", 0.1f));
				iTween.MoveTo(rewardBrick.gameObject, iTween.Hash("position", pos + ran, "time", 0.2f, "delay", 0.4f));
				iTween.ScaleTo(rewardBrick.gameObject, iTween.Hash("scale", endscl * 1.2f, "time", 0.2f, "delay", 0.1f));
				iTween.ScaleTo(rewardBrick.gameObject, iTween.Hash("scale", endscl * 1.0f, "time", 0.2f, "delay", 0.3f));
				rewardBricks.Add(rewardBrick);
				newRewards.Add(rewardBrick);
				fxCleanup.Add(fx);
				yield return new WaitForSeconds(delay);
				i++;
			}
			// The yield entry is added only after all bricks exist; Add throws if the id is
			// already there.
			if (id != string.Empty)
			{
				buildslotYields.Add(id, newRewards);
			}

			// Effects are removed after five times the last delay; 0.2 s gives 1 s, and an amount
			// of 0 gives no wait.
			yield return new WaitForSeconds(delay*5);
			foreach (GameObject gob in fxCleanup)
			{
				if (gob != null) 
			    	Destroy(gob);
			}
		}

		void UpdateCurrentMode()
		{
			SetMode(currentMode, true);
		}

		void SetMode(IslandEnum.MODE mode)
		{
			SetMode(mode, false);
		}

		/// <summary>
		/// Changes the view mode and tells listeners; an unchanged mode is ignored unless forced.
		/// </summary>
		void SetMode(IslandEnum.MODE mode, bool force)
		{
			if (mode == currentMode && !force)
				return;

			currentMode = mode;

			string id = string.Empty;
			switch (currentMode)
			{
				// Overview moves the near clip plane out to 50 and drops any microbuild selection.
				case IslandEnum.MODE.OVERVIEW:
					id = islandData.id;
					cameraHolder.mainCamera.nearClipPlane = 50;
					ClearMicroBuildSelection();
					break;
				case IslandEnum.MODE.AREA:
					// AREA mode needs currentArea to be set.
					id = currentArea.id;
					cameraHolder.mainCamera.nearClipPlane = 2;
					break;
				// MODEL mode needs selectedBuildSlot to be set.
				case IslandEnum.MODE.MODEL:
					id = selectedBuildSlot.id;
					// The microbuild selection survives only when the selected slot is that
					// microbuild.
					if (selectedBuildSlot != currentMicroBuild)
					{
						ClearMicroBuildSelection();
					}
					cameraHolder.mainCamera.nearClipPlane = 2;
					break;
			}

			// LOD levels are set before listeners hear about the new mode.
			SetLOD();

			if (OnChangeMode != null)
			{
				OnChangeMode(currentMode, id);
			}
		}

		void SetLOD()
		{
			// Level 1 in overview and 0 in area or model view, applied to every active LODModel
			// under the island.
			int level = currentMode == IslandEnum.MODE.OVERVIEW ? 1 : 0;
			LODModel[] models = GetComponentsInChildren<LODModel>();
			foreach (LODModel model in models)
			{
				model.SetLODState(level);
			}
		}

		/// <summary>
		/// These getters return the live collections, so callers' changes affect this object.
		/// </summary>
		public List<Obstacle> GetAllObstacles()
		{
			return obstacles;
		}

		/// <summary>
		/// First throws if no microbuild has the id; GetArea, GetObstacle, GetDecoration and
		/// GetBuildSlot return null instead.
		/// </summary>
		public MicroBuildSlot GetMicrobuild(string id)
		{
			return microbuilds.Where(s => s.id == id).First();
		}

		public List<MicroBuildSlot> GetAllMicrobuilds()
		{
			return microbuilds;
		}

		public IslandArea GetArea(string id)
		{
			IEnumerable<IslandArea> res = from b in areas where b.id == id select b;

			if (res.Count() == 0)
				return null;
			return res.First();
		}

		public Obstacle GetObstacle(string id)
		{
			IEnumerable<Obstacle> res = from b in obstacles where b.id == id select b;
			if (res.Count() == 0)
				return null;
			return res.First();
		}

		public Decoration GetDecoration(string id)
		{
			IEnumerable<Decoration> res = from b in decorations where b.id == id select b;
			if (res.Count() == 0)
				return null;

			return res.First();
		}

		/// <summary>
		/// Returns a copy of the slot list as an array.
		/// </summary>
		public BuildSlot[] GetAllBuildSlot()
		{
			return buildSlots.ToArray();
		}

		public BuildSlot GetBuildSlot(string id)
		{
			IEnumerable<BuildSlot> res = from b in buildSlots where b.id == id select b;
			if (res.Count() == 0)
				return null;

			return res.First();
		}

		public List<IslandExit> GetAllExits()
		{
			return exits;
		}

		/// <summary>
		/// First throws if no road network has the id.
		/// </summary>
		RoadNetwork GetRoadNetwork(string id)
		{
			return roadnetworks.Where(r => r.id == id).First();
		}

		/// <summary>
		/// Finds a free spot for a new microbuild near the screen centre, pans the camera there and
		/// returns it.
		/// </summary>
		public Vector3 GetBestMicrobuildPosition()
		{
			// The search centre is the island point under the middle of the screen.
			Vector3 center = activityArea.GetIslandMeshPoint(cameraHolder.mainCamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)));
			bool found = false;
			int count = 0;

			float radius = 0;
			Vector3 offsetpos = Vector3.zero;
			Vector3 addVector = Vector3.right;
			// The first search steps 3 units at a time along the direction from the centre toward
			// the camera.
			addVector = (cameraHolder.mainCamera.transform.position - center).normalized * 3;

			// Stops at 50 steps or when the offset reaches 40; with a flat 3-unit step, 13 points
			// (3 to 39) are tested.
			while (!found && count < 50)
			{
				count++;
				offsetpos += addVector;
				if (offsetpos.magnitude < 40)
				{
					found = CheckIfMicrobuilfPositionIsUsable(center + offsetpos);
				}
				else
				{
					break;
				}
			}
			// Fallback spiral of up to 1000 points around the centre.
			if (!found)
			{
				count = 0;
				radius = 0;
				offsetpos = Vector3.zero;
				addVector = Vector3.right;
				while (!found && count < 1000)
				{
					count++;
					// count/4 is integer division; counts 1–3 give radius 0, counts 4–7 give 1,
					// counts 8–11 give 2.
					radius = Mathf.Ceil(count / 4);
					// Each point turns 22 degrees further around the centre.
					offsetpos = Quaternion.Euler(0, count * 22, 0) * (addVector * radius);
					found = CheckIfMicrobuilfPositionIsUsable(center + offsetpos);
				}
			}

			// If both searches fail, the last candidate tried is used anyway.
			Vector3 hitPointPos = activityArea.GetIslandMeshPoint(center + offsetpos);
			cameraHolder.MoveToAreaPos(hitPointPos);
			return hitPointPos;
		}

		/// <summary>
		/// Usable when IsPositionNoHit passes with a value of 2.
		/// </summary>
		bool CheckIfMicrobuilfPositionIsUsable(Vector3 checkPos)
		{
			return activityArea.IsPositionNoHit(checkPos, 2);
		}

		/// <summary>
		/// Flies the camera to the model's build camera path, starting from the path point closest
		/// to where the camera already is relative to the slot.
		/// </summary>
		public void ZoomToBuildslot(string slotId, LegoModelVO modelVO)
		{
			GameObject islandSlot = GetBuildSlot(slotId).gameObject;

			// Calculate offset
			float perc = PathHelper.GetClosestPercentageOnPath(islandSlot.transform.InverseTransformPoint(cameraHolder.transform.position), modelVO.modelBuildData.camera.path);
			// Paths are in slot-local space, so the results are turned into world positions with
			// TransformPoint.
			Vector3 localto = iTween.PointOnPath(modelVO.modelBuildData.camera.path, perc);
			Vector3 localLookAtTarget = iTween.PointOnPath(modelVO.modelBuildData.camera.lookPath, perc);
			// iTween calls OnZoomCameraUpdate and OnZoomToBuildslotComplete on this object by
			// name, so renaming them breaks the zoom.
			iTween.MoveTo(cameraHolder.gameObject, iTween.Hash("position", islandSlot.transform.TransformPoint(localto), "time", 1.5f, "oncompletetarget", this.gameObject, "oncomplete", "OnZoomToBuildslotComplete", "oncompleteparams", slotId,

				"onupdatetarget", this.gameObject, "onupdate", "OnZoomCameraUpdate", "onupdateparams", islandSlot.transform.position));
			// Turns the camera toward the look path point over the same 1.5 s.
			iTween.LookTo(cameraHolder.mainCamera.gameObject, iTween.Hash("looktarget", islandSlot.transform.TransformPoint(localLookAtTarget), "time", 1.5f));
		}

		/// <summary>
		/// Keeps the camera aimed at the slot's position on every tween update.
		/// </summary>
		void OnZoomCameraUpdate(Vector3 pos)
		{
			cameraHolder.mainCamera.gameObject.transform.LookAt(pos);
		}

		/// <summary>
		/// Tells listeners the zoom for slotId has finished.
		/// </summary>
		void OnZoomToBuildslotComplete(string slotId)
		{
			if (OnBuildZoomComplete != null)
			{
				OnBuildZoomComplete(slotId);
			}
		}

		/// <summary>
		/// Restores a saved camera position; First throws if areaId matches no area.
		/// </summary>
		public void SetCameraPosition(CameraPositionVO value)
		{
			// A null areaId leaves currentArea unchanged, so an area chosen earlier still leads to
			// AREA mode.
			if (value.areaId != null)
			{
				value.area = (from a in areas where a.id == value.areaId select a).First();
				currentArea = value.area;
			}

			cameraHolder.SetCameraPosition(value);
			// Entering an area starts the award feedback chain; without an area, the camera goes
			// to a forced overview.
			if (currentArea != null)
			{
				SetMode(IslandEnum.MODE.AREA);
				PlayAwardFeedback();
			}
			else
			{
				SetMode(IslandEnum.MODE.OVERVIEW, true);
			}
		}

		/// <summary>
		/// When a drag pushes past the current area's edge, moves the camera to the neighbouring
		/// area that best lines up with the drag.
		/// </summary>
		void HandleCameraHolderDragOut(Vector3 dir)
		{
			// Drags shorter than 20 are ignored.
			if (dir.magnitude < 20)
			{
				return;
			}

			// Measured from the camera's roaming point in the current area.
			Vector3 position = currentArea.transform.TransformPoint(cameraHolder.roamingPlaneOffset);
			dir.y = 0;
			float bestangle = 30;
			IslandArea bestareamatch = null;
			Vector3 bestTargetPos = Vector3.zero;
			for (int i = 0; i < areas.Length; i++)
			{
				if (areas[i] != currentArea)
				{
					// Each other area is judged by the point on its collider bounds nearest to
					// that position.
					Vector3 tp = areas[i].GetComponent<Collider>().ClosestPointOnBounds(position);

					float dist = (Mathf.Pow(position.x - tp.x, 2) + Mathf.Pow(position.z - tp.z, 2) + Mathf.Pow(position.y - tp.y, 2) / 10);
					// Angles are measured on the ground plane from a point 5 units behind the
					// position along the drag.
					Vector3 deviated = position - dir.normalized * 5;
					deviated.y = 0;
					// Only areas within 30 degrees can match; the smallest angle wins.
					float a = Vector3.Angle(dir, new Vector3(tp.x, 0, tp.z) - deviated);
					if (a < bestangle)
					{

						Debug.DrawRay(deviated, dir, Color.blue, 10f);
						Debug.DrawRay(deviated, new Vector3(tp.x, 0, tp.z) - new Vector3(position.x, 0, position.z), Color.cyan, 10f);
						bestangle = a;
						bestareamatch = areas[i];
						// The target is 20 units past the area's near edge along the drag.
						bestTargetPos = tp + dir.normalized * 20;
					}
				}
			}

			if (bestareamatch != null)
			{
				currentArea = bestareamatch;
				// Height is set to the new area's centre height.
				bestTargetPos.y = currentArea.center.y;
				cameraHolder.ChangeToArea(bestareamatch, bestTargetPos);

			}
		}

		/// <summary>
		/// Award feedback runs in order: SKU rewards, then decorations, then newly built
		/// microbuilds.
		/// </summary>
		void PlayAwardFeedback()
		{
			CheckUnawardedSKU();
		}

		/// <summary>
		/// Handles one pending SKU reward; the decoration check runs only when no SKU reward is
		/// pending.
		/// </summary>
		void CheckUnawardedSKU()
		{
			List<RewardData> unawardedRewards = islandData.GetUnawardedRewards();
			RewardData skuReward = unawardedRewards.Where(u => u.type == RewardEnum.REWARDTYPE.SKU).FirstOrDefault();

			if (skuReward != null)
			{
				// Input stays locked after the SKU event; CheckUnawardedDecorations unlocks it
				// when no decoration is left.
				OnLockInput(true);

				if (OnSKURewardFound != null)
				{
					OnSKURewardFound(this, new SKURewardEvent { RewardData = skuReward });
				}
				skuReward.hasBeenAwarded = true;
			}
			else
			{
				CheckUnawardedDecorations();
			}
		}

		/// <summary>
		/// Plays feedback for the first pending decoration and repeats through AwardDecorations
		/// until none is left, then unlocks input.
		/// </summary>
		public void CheckUnawardedDecorations()
		{
			// These queries are deferred, so each Count or First calls GetUnawardedRewards again.
			IEnumerable<RewardData> decoReward = from u in islandData.GetUnawardedRewards() where u.type == RewardEnum.REWARDTYPE.DECORATION select u;
			IEnumerable<RewardData> blueprintRewards = from u in islandData.GetUnawardedRewards() where u.type == RewardEnum.REWARDTYPE.BLUEPRINT select u;

			// Decoration feedback waits while any blueprint reward is pending.
			if (decoReward.Count() > 0 && blueprintRewards.Count() == 0)
			{
				// Lock the input during decoration feedback.
				OnLockInput();

				// Only the first decoration id of the first decoration reward is handled per
				// round.
				string id = decoReward.First().decorationId[0];
				DecorationData data = islandData.GetDecorationData(id);
				data.isLocked = false;

				Decoration deco = GetDecoration(decoReward.First().decorationId[0]);
				SoundManager.instance.PlaySound(SoundNames.FX_ZOOM_IN);
				// The camera flies only when the decoration exists in the scene.
				if (deco)
				{
					cameraHolder.FlyToArea(GetArea(deco.areaId), deco.GetVisualCenter());
					cameraHolder.FlyToAreaPos(deco.GetVisualCenter(), 0, 1.5f);
				}
				// Each round takes about 3 s: 1.5 s in AwardDecorations and 1.5 s in
				// UnlockAndCheckUnawardedDecorations.
				StartCoroutine(AwardDecorations());
			}
			else
			{
				//Unlock Input if all decorations have been awarded
				OnLockInput(false);
				// Raised with an empty id when the chain ends.
				if (OnAllDecorationsAwarded != null)
				{
					OnAllDecorationsAwarded(string.Empty);
				}
				// After decorations, the first moveable microbuild becomes current and
				// OnMoveMicroBuild is raised for it.
				CheckIfNewlyBuildMicrobuild();
			}
		}

		void CheckIfNewlyBuildMicrobuild()
		{
			List<MicrobuildData> allmd = islandData.GetAllMicroBuildData();
			// Only microbuilds whose data is moveable count as newly built.
			IEnumerable<MicrobuildData> milist = from m in allmd where m.moveable == true select m;
			if (milist.Count() > 0)
			{
				currentMicroBuild = GetMicrobuild(milist.First().id);
				OnMoveMicroBuild(currentMicroBuild.id);
			}
		}

		/// <summary>
		/// Stores the lock and tells listeners; calling it with no argument locks.
		/// </summary>
		void OnLockInput(bool shouldLock = true)
		{
			lockForInput = shouldLock;
			if (LockInput != null)
			{
				LockInput(shouldLock);
			}
		}

		/// <summary>
		/// After 1.5 s, shows the decoration and plays its particle systems, or a star burst if it
		/// has none.
		/// </summary>
		IEnumerator AwardDecorations()
		{
			yield return new WaitForSeconds(1.5f);
			// Queried again after the wait, since rewards may have changed.
			IEnumerable<RewardData> decoReward = from u in islandData.GetUnawardedRewards() where u.type == RewardEnum.REWARDTYPE.DECORATION select u;

			if (decoReward == null)
			{
				Debug.LogWarning("No decoawards...");
				yield break;
			}

			Decoration deco = GetDecoration(decoReward.First().decorationId[0]);
			if (deco != null)
			{
				deco.gameObject.SetActive(true);
				ParticleSystem[] particles = deco.GetComponentsInChildren<ParticleSystem>();
				// Particle systems already playing are left alone.
				if (particles.Length > 0)
				{
					foreach (ParticleSystem particle in particles)
					{
						if (particle.isPlaying == false)
						{
							particle.Play();
						}
					}
				}
				else
				{
					GameObject stars = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/StarExplosion"));
					stars.transform.position = deco.GetVisualCenter();
				}
			}

			SoundManager.instance.PlaySound(SoundNames.FX_REWARD_WINDOW);
			// The decoration's reward is settled in the next step.
			StartCoroutine(UnlockAndCheckUnawardedDecorations());
		}

		/// <summary>
		/// After 1.5 s, marks the first decoration reward as awarded, unlocks it, checks for more,
		/// and spawns celebration bricks 3 s later.
		/// </summary>
		IEnumerator UnlockAndCheckUnawardedDecorations()
		{
			yield return new WaitForSeconds(1.5f);
			IEnumerable<RewardData> decoReward = from u in islandData.GetUnawardedRewards() where u.type == RewardEnum.REWARDTYPE.DECORATION select u;
			if (decoReward.Count() > 0 && decoReward.First() != null)
			{
				RewardData rew = decoReward.First();

				// Rewards tied to a celebration also play the island complete sound.
				if (rew.rewardTargetCelebration != null)
				{
					SoundManager.instance.PlaySound(SoundNames.FX_COMPLETE_ISLAND);
				}
				// Marking it awarded here moves the next round of CheckUnawardedDecorations on to
				// the following reward.
				rew.hasBeenAwarded = true;

				// unlock deco
				DecorationData data = islandData.GetDecorationData(rew.decorationId[0]);
				data.isLocked = false;
			}

			// check for additional unawarded decos
			CheckUnawardedDecorations();

			// Each round's coroutine waits 3 s and then runs SpawnCelebrationBricks.
			yield return new WaitForSeconds(3f);

			SpawnCelebrationBricks();
		}

		public CameraPositionVO GetCameraPosition()
		{
			return cameraHolder.GetCameraPosition();
		}

		/// <summary>
		/// Camera position in the slot's local space, the same space ZoomToBuildslot uses for path
		/// matching.
		/// </summary>
		public Vector3 GetCameraOffsetFromSlot(string id)
		{
			BuildSlot slot = GetBuildSlot(id);
			return slot.transform.InverseTransformPoint(cameraHolder.transform.position);
		}

		/// <summary>
		/// Camera forward direction in the slot's local space.
		/// </summary>
		public Vector3 GetCameraDirectionFromSlot(string id)
		{
			BuildSlot slot = GetBuildSlot(id);
			return slot.transform.InverseTransformDirection(cameraHolder.mainCamera.transform.forward);
		}
	}
}

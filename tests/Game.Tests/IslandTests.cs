/*
 * Drives the home island scene end to end through a GameRun. Each test starts the game with the
 * island scene content placed, may edit the saved IslandData before the HomeIsland scene opens,
 * then sends the notifications and GUI presses that player input would send. It then checks the
 * sent notifications, the proxies' state and the scene objects. Open must run first in tests that
 * use island, Mode or home, since those read the run it starts. The depth sort, wave and cloud
 * tests build their own objects on a run of their own.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using model;
using model.vo;
using model.vo.island;
using view.components.gui;
using view.components.island;

namespace Game.Tests
{
	public class IslandTests
	{
		/// <summary>
		/// Set by Open, StartClouds or a test that starts its own run; every helper that sends or
		/// counts notifications reads it.
		/// </summary>
		GameRun run;
		/// <summary>
		/// The current island's data as WorldProxy held it when Open ran; setups and later test
		/// steps edit this same object directly.
		/// </summary>
		IslandData home;

		// Starts the game with the island content placed; setup changes the saved island before
		// HomeIsland opens.
		void Open(Action<IslandData, LegoModelProxy> setup = null)
		{
			// The placing callback IslandScene.Place provides the island and GUI objects that
			// island and Gui look up.
			run = GameRun.Start(placing: IslandScene.Place);
			home = run.Proxy<WorldProxy>().currentIsland;
			// Setup runs before changeScene is sent, so its edits are already in the island data
			// when HomeIsland starts.
			if (setup != null)
			{
				setup(home, run.Proxy<LegoModelProxy>());
			}
			run.facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "HomeIsland" });
			// RunUntil returns false when the condition is never met, so the test fails here
			// rather than at some later, unrelated assert.
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 2));
		}

		IslandModeVO Mode
		{
			// LINQ Last throws when no changeIslandMode has been sent yet, so read this only after
			// the island has set a mode.
			get { return (IslandModeVO)run.Sent("changeIslandMode").Last(); }
		}

		Island island
		{
			// Looked up anew on each use, so it follows the Island of whichever scene is current;
			// it is null when no active Island exists.
			get { return UnityEngine.Object.FindObjectOfType<Island>(); }
		}

		static GameObject Gui(string path)
		{
			// Transform.Find takes a slash-separated path below MainGui, such as
			// IslandPanel/RewardBubble_s1, and returns null when any step is missing.
			Transform found = UnityEngine.Object.FindObjectOfType<MainGui>().transform.Find(path);
			// Returning null instead of throwing lets tests assert that a bubble or panel is
			// absent.
			return found == null ? null : found.gameObject;
		}

		// A GUI button pressed and released as NGUI's event trigger does.
		void Press(string path)
		{
			// Gui returns null for a missing path, so a wrong path ends the test with a
			// NullReferenceException here.
			BuildButton button = Gui(path).GetComponent<BuildButton>();
			button.UIEventTriggerOnPress();
			button.UIEventTriggerOnRelease();
			// Ten frames let the notifications sent on release be handled before the caller
			// asserts.
			run.Frames(10);
		}

		// A pinch as InputMediator sends it.
		void Zoom(float delta)
		{
			// In these tests +1 takes overview to area and -1 takes model back to area.
			run.facade.SendNotification("input", new InputVO { type = InputVO.INPUT_TYPE.ZOOM, zoomDelta = delta });
			// 45 frames give the mode change and its camera move time to finish.
			run.Frames(45);
		}

		static void Build(IslandData data, LegoModelProxy models, string slot, string model)
		{
			// Changes only the island data; in a setup passed to Open, the scene shows the model
			// when HomeIsland starts.
			data.GetBuildSlotData(slot).isLocked = false;
			data.SetModelBuild(slot, models.GetLegoModelGameData(model));
		}

		[Fact]
		public void TheIslandOpensOnTheFirstMissionsSlotAndLeavingKeepsItsModelsMicroBuildsAndBricks()
		{
			Open();
			// With nothing built, the island opens in area mode on west, the area holding s1; s2
			// stays hidden.
			Assert.True(run.RunUntil(() => Mode.mode == IslandEnum.MODE.AREA));
			Assert.Equal("west", Mode.id);
			Assert.True(island.GetBuildSlot("s1").gameObject.activeSelf);
			Assert.True(island.GetBuildSlot("s1").HasBaseplate());
			Assert.False(island.GetBuildSlot("s2").gameObject.activeSelf);
			int bricks = run.Proxy<EconomyProxy>().currentBricks;
			// Three bricks are spawned for s1 and are never clicked.
			run.facade.SendNotification("brick_reward", new RewardVO { type = RewardVO.SPAWN_TYPE.BUILDSLOT, id = "s1", amount = 3 });
			run.Frames(30);

			// Leaving credits the bricks nobody clicked; the builder then puts a house on s1.
			run.facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "HomeIsland" });
			// Checked right after the notification with no frames run, so the credit is made while
			// the scene change is handled.
			Assert.Equal(bricks + 3, run.Proxy<EconomyProxy>().currentBricks);
			Build(home, run.Proxy<LegoModelProxy>(), "s1", "31012_FamilyHouse");
			// The first micro build added gets the id 0 that the position check below reads.
			home.AddMicroBuild(run.Proxy<LegoModelProxy>().GetLegoModelGameData("Palmtree"), new Vector3(-100, 0, 30));
			// The third onSceneStart is the reopened HomeIsland, which now loads the house and the
			// palm tree.
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 3));
			Assert.True(island.GetBuildSlot("s1").HasModel());
			Assert.Equal(new Vector3(-100, 0, 30), island.GetMicrobuild("0").transform.position);
			// With a model built, the island now opens in overview rather than area.
			Assert.Equal(IslandEnum.MODE.OVERVIEW, Mode.mode);

			run.facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "HomeIsland" });
			// Leaving again writes the slot's scene position into the saved data and marks the
			// micro build as no longer moveable.
			Assert.Equal(island.GetBuildSlot("s1").transform.position, home.GetBuildSlotData("s1").currentModelPosition);
			Assert.False(home.GetmicrobuildData("0").moveable);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void InputAndTheGuiSwitchBetweenOverviewAreaAndModelWithTheirPanels()
		{
			Open((data, models) => {
				Build(data, models, "s1", "31012_FamilyHouse");
				run.Proxy<PlayerProxy>().AwardModel("Palmtree");
				// As if the house's mission had not given its blueprint at once.
				data.GetMissionData("10").rewards.First(r => r.type == RewardEnum.REWARDTYPE.BLUEPRINT).hasBeenAwarded = false;
			});
			// With a house built, the island opens in overview with both island panels hidden.
			Assert.Equal(IslandEnum.MODE.OVERVIEW, Mode.mode);
			Assert.False(Gui("IslandPanel").activeSelf);
			Assert.False(Gui("MicroBuildPanel").activeSelf);

			// Zooming in switches to area mode and brings up the island, micro build and back
			// panels, including the BuildHereBubbles2 bubble.
			Zoom(1);
			Assert.Equal(IslandEnum.MODE.AREA, Mode.mode);
			Assert.True(Gui("IslandPanel").activeSelf);
			Assert.NotNull(Gui("IslandPanel/BuildHereBubbles2"));
			Assert.True(Gui("MicroBuildPanel").activeSelf);
			Assert.True(Gui("BackPanel").activeSelf);
			// The blueprint award window shows with the 3D reward panel.
			Assert.True(Gui("AchivementPanel3D").activeSelf);

			// Selecting a slot goes from area to model mode on that slot and swaps IslandPanel for
			// ModelInfoPanel.
			run.facade.SendNotification("guiEvent", new GuiVO { type = GuiVO.GUI_TYPE.SELECT_BUILDSLOT, buildSlotId = "s1" });
			run.Frames(45);
			Assert.Equal(IslandEnum.MODE.MODEL, Mode.mode);
			Assert.Equal("s1", Mode.id);
			Assert.True(Gui("ModelInfoPanel").activeSelf);
			Assert.False(Gui("IslandPanel").activeSelf);

			// Zooming out of model mode goes back one level, to area, not to overview; the back
			// button then goes from area to overview.
			Zoom(-1);
			Assert.Equal(IslandEnum.MODE.AREA, Mode.mode);
			Assert.False(Gui("ModelInfoPanel").activeSelf);
			Gui("BackPanel").GetComponent<BackPanel>().OnBackButtonPress();
			run.Frames(45);
			Assert.Equal(IslandEnum.MODE.OVERVIEW, Mode.mode);
			Assert.False(Gui("IslandPanel").activeSelf);
			Assert.False(Gui("MicroBuildPanel").activeSelf);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void OnTheRailTheCameraTurnsToTheLookAtTarget()
		{
			Open((data, models) => Build(data, models, "s1", "31012_FamilyHouse"));
			CameraHolder holder = island.GetComponentInChildren<CameraHolder>();
			// A rail around the island that looks at its centre, as an island's camera rig has.
			holder.SetCameraPath(new[] { new Vector3(300, 100, 0), new Vector3(0, 100, 300), new Vector3(-300, 100, 0), new Vector3(0, 100, -300) });
			holder.SetCameraLookPath(new[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero });
			Vector3 target = island.GetBuildSlot("s1").transform.position;
			// 300 frames let the turn settle before checking that the camera's forward axis is
			// within one degree of the direction to the slot.
			holder.LookAt(target);
			run.Frames(300);
			Transform camera = holder.mainCamera.transform;
			Assert.True(Vector3.Angle(camera.forward, target - camera.position) < 1f);
		}

		[Fact]
		public void ACameraSavedWhileFlyingBackToTheRailIsRestoredOnTheRail()
		{
			Open();
			// Waits for the restricted area state so that the back press starts a flight back from
			// a settled camera.
			Assert.True(run.RunUntil(() => Mode.mode == IslandEnum.MODE.AREA && island.GetComponentInChildren<CameraHolder>().state == CameraHolder.CAMERA_STATE.RESTRICTED));
			Gui("BackPanel").GetComponent<BackPanel>().OnBackButtonPress();
			// A single frame leaves the camera in mid-flight when its position is saved and
			// restored.
			run.Frames(1);
			// As a build started during the flight saves the camera and the island's next start restores it.
			island.SetCameraPosition(island.GetCameraPosition());
			// The position saved mid-flight comes back in the rail state, not a flight or area
			// state.
			Assert.Equal(CameraHolder.CAMERA_STATE.RAIL, island.GetComponentInChildren<CameraHolder>().state);
		}

		[Fact]
		public void TheBuildBubbleOpensTheSlotsBlueprintsAndAPickGoesToTheBuilder()
		{
			Open();
			// Waits for the bubble to be created rather than assuming it exists on the first
			// frame.
			Assert.True(run.RunUntil(() => Gui("IslandPanel/BuildHereBubbles1") != null));
			Press("IslandPanel/BuildHereBubbles1");
			Assert.Equal(IslandEnum.MODE.MODEL, Mode.mode);
			// The button is found by the prefix of its name under the scroll list, so any text
			// after the model id does not matter.
			string blueprint = Gui("BlueprintPanel/Window/Scroll/Drag").transform.Cast<Transform>().First(t => t.name.StartsWith("BuildButton_31012_FamilyHouse")).name;
			Vector3 slot = island.GetBuildSlot("s1").transform.position;
			Press("BlueprintPanel/Window/Scroll/Drag/" + blueprint);
			BuildStateProxy state = run.Proxy<BuildStateProxy>();
			Assert.Equal("31012_FamilyHouse", state.currentModelId);
			Assert.Equal("s1", state.currentBuildSlotId);
			// -1 marks a new build; a repair passes its broken module count instead, as the repair
			// test shows.
			Assert.Equal(-1, state.repairCount);
			Assert.Equal(slot, state.buildWorldPosition);
			Assert.Equal("ModelBuilder", ((ChangeSceneVO)run.Sent("changeScene").Last()).SceneId);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void ANestedDepthSortDrawsItsWidgetUnderItsOwnChildren()
		{
			// As the blueprint window sorts its widgets: Outer lists Inner (a sorter of A and B) and C.
			GameRun.Fresh();
			GameObject[] w = new[] { "Outer", "Inner", "A", "B", "C" }.Select(n => new GameObject(n)).ToArray();
			foreach (GameObject go in w)
			{
				go.AddComponent<UIWidget>();
			}
			w[1].AddComponent<DepthSort>().children = new[] { w[2], w[3] };
			DepthSort outer = w[0].AddComponent<DepthSort>();
			outer.children = new[] { w[1], w[4] };
			// Trace: Outer takes 10, Inner 11, then Inner's children A 12 and B 13, then C 14;
			// UpdateDepth returns the last depth given, 14.
			Assert.Equal(14, outer.UpdateDepth(10));
			Assert.Equal(new[] { 10, 11, 12, 13, 14 }, w.Select(go => go.GetComponent<UIWidget>().depth));
		}

		[Fact]
		public void TheRepairBubbleAndButtonGoToTheBuilderWithTheBrokenModules()
		{
			Open((data, models) => {
				Build(data, models, "s4", "31012_Villa");
				// Two broken modules are expected to reach the builder as the repair count.
				data.GetBuildSlotData("s4").brokenModules = 2;
			});
			Zoom(1);
			// The repair bubble selects s4, whose ModelInfoPanel holds the repair button.
			Press("IslandPanel/RepairBubble_s4");
			Assert.Equal("s4", Mode.id);
			Press("ModelInfoPanel/repairButton");
			BuildStateProxy state = run.Proxy<BuildStateProxy>();
			Assert.Equal("31012_Villa", state.currentModelId);
			Assert.Equal("s4", state.currentBuildSlotId);
			Assert.Equal(2, state.repairCount);
			Assert.Equal("ModelBuilder", ((ChangeSceneVO)run.Sent("changeScene").Last()).SceneId);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void ACollectedYieldSpawnsBricksThatAClickEarns()
		{
			Open((data, models) => Build(data, models, "s1", "31012_FamilyHouse"));
			Zoom(1);
			int bricks = run.Proxy<EconomyProxy>().currentBricks;
			Press("IslandPanel/RewardBubble_s1");
			// The house's yield of five bricks is sent as a single brick_reward, and the slot's
			// reward flag clears at once.
			Assert.Equal(5, ((RewardVO)run.Sent("brick_reward").Single()).amount);
			Assert.False(home.GetBuildSlotData("s1").hasReward);
			run.Frames(30);
			RewardBrick[] spawned = island.GetComponentsInChildren<RewardBrick>();
			Assert.Equal(5, spawned.Length);

			Camera camera = island.GetComponentInChildren<CameraHolder>().mainCamera;
			// One click at the screen point of a single brick, projected through the island
			// camera, earns all five and removes every spawned brick.
			run.facade.SendNotification("input", new InputVO { type = InputVO.INPUT_TYPE.CLICK, posititon = camera.WorldToScreenPoint(spawned[0].transform.position) });
			run.Frames(30);
			Assert.Equal(bricks + 5, run.Proxy<EconomyProxy>().currentBricks);
			Assert.Empty(island.GetComponentsInChildren<RewardBrick>());
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void AnObstacleIsClearedAndAcceptedAndALockedOneShowsWhy()
		{
			// Mission 12 (the bunny) opens the small clear bubbles and the accept bubble (MainGuiMediator).
			Open((data, models) => {
				Build(data, models, "s1", "31012_FamilyHouse");
				Build(data, models, "s2", "31021_Bunny");
				// Locked so that the first tap takes the inactive path.
				data.GetObstacleData("o1").isLocked = true;
			});
			Zoom(1);
			// A tap on the locked obstacle (the ray path raises OnClearInactive).
			GameRun.Get<Delegate>(island, "OnClearInactive").DynamicInvoke("o1");
			Assert.NotNull(Gui("IslandPanel/ClearBubbleInactiveo1"));
			// After 75 frames the inactive bubble is gone, so it closes by itself.
			run.Frames(75);
			Assert.Null(Gui("IslandPanel/ClearBubbleInactiveo1"));

			home.GetObstacleData("o1").isLocked = false;
			Press("IslandPanel/ClearBubbleSmall_c_o1");
			Assert.Equal("o1", ((GuiVO)run.Sent("guiEvent").Last()).obstacleId);
			// Pressing the clear bubble puts a model on the obstacle, and the reward bubble
			// appears once the obstacle is ready to be cleared.
			Assert.True(island.GetObstacle("o1").HasModel());
			Assert.True(run.RunUntil(() => Gui("IslandPanel/RewardBubble_o1") != null));
			Assert.True(home.GetObstacleData("o1").isReadyToBeCleared);

			// Accepting marks the obstacle cleared, sends CLEAR_OBSTACLE_ACCEPT and removes both
			// the model and the bubble.
			Press("IslandPanel/RewardBubble_o1");
			Assert.True(home.GetObstacleData("o1").isCleared);
			Assert.Equal(GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT, ((GuiVO)run.Sent("guiEvent").Last()).type);
			Assert.False(island.GetObstacle("o1").HasModel());
			Assert.Null(Gui("IslandPanel/RewardBubble_o1"));
		}

		[Fact]
		public void AnAcceptForAnObstacleWhoseModelIsGoneIsTaken()
		{
			// As when a reload finds the obstacle ready but its model busy clearing another.
			Open();
			// Sent with no clear started, so the obstacle has no model; the accept must still be
			// handled without other exceptions.
			run.facade.SendNotification("guiEvent", new GuiVO { type = GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT, obstacleId = "o1" });
			Assert.False(island.GetObstacle("o1").HasModel());
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void AClearGoalOnAnObstacleWithoutDataShowsNoBubble()
		{
			// Mission 11 (clear o1) is open once the bunny is built.
			Open((data, models) => {
				Build(data, models, "s1", "31012_FamilyHouse");
				Build(data, models, "s2", "31021_Bunny");
			});
			// Removed after the scene opened, so mission 11 stays active with no obstacle data
			// behind its goal.
			home.RemoveObstacle("o1");
			Zoom(1);
			Assert.True(home.GetMissionData("11").isActive);
			Assert.Null(Gui("IslandPanel/ClearBubble_c_o1"));
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void ACreatureSmashesItsDynamicObstacleAndAcceptingCompletesTheDynamicMission()
		{
			// A dynamic clear mission for the bunny, as WorldProxy adds it.
			Open((data, models) => {
				Build(data, models, "s1", "31012_FamilyHouse");
				Build(data, models, "s2", "31021_Bunny");
				run.Proxy<PlayerProxy>().AwardModel("31021_Bunny");
				// ObstacleEnum gives the obstacle kind the bunny can clear; the new activity
				// becomes the island's only dynamic mission.
				data.AddNewClearActivity(ObstacleEnum.GetObstacleCanClear("31021_Bunny"), "31021_Bunny", string.Empty);
				// Checked against the unlocked models, which now include the bunny, so the new
				// obstacle can be cleared by the player.
				data.CheckObstacleStatus(run.Proxy<PlayerProxy>().GetUnlockedModelIds());
				// Where the engine placed it on an earlier visit (the stand-in's island mesh takes no ray).
				data.GetAllObstacleData().Single(o => o.isDynamic).position = new Vector3(100, 0, 0);
			});
			MissionData mission = home.GetDynamicMissions().Single();
			// The obstacle id is generated, so it is read from the mission's main goal and used to
			// build the bubble paths.
			string id = mission.GetMainGoal().obstacleId;
			Zoom(1);
			Press("IslandPanel/ClearBubbleSmall_c_" + id);
			Assert.True(run.RunUntil(() => Gui("IslandPanel/RewardBubble_" + id) != null));
			Assert.True(home.GetObstacleData(id).isReadyToBeCleared);
			Press("IslandPanel/RewardBubble_" + id);
			Assert.True(home.GetObstacleData(id).isCleared);
			Assert.True(mission.isCompleted);
		}

		[Fact]
		public void AZoomToASlotEndsInTheBuilder()
		{
			Open((data, models) => Build(data, models, "s1", "31012_FamilyHouse"));
			// As IslandMediator.onModelsLoaded does for a slot build.
			island.ZoomToBuildslot("s1", run.Proxy<LegoModelProxy>().GetLegoModelVO("31012_FamilyHouse", false));
			// The first changeScene was Open's; a second one within the limit of 60 shows that the
			// zoom ended in a scene change.
			Assert.True(run.RunUntil(() => run.Sent("changeScene").Count == 2, 60));
			Assert.Equal("ModelBuilder", ((ChangeSceneVO)run.Sent("changeScene").Last()).SceneId);
		}

		[Fact]
		public void TheNeedBubbleStartsTheMicroBuildForItsSlot()
		{
			Open((data, models) => {
				Build(data, models, "s1", "31012_FamilyHouse");
				// The micro build mission for s1 is what puts the need bubble on ModelInfoPanel.
				data.AddNewMicroBuildMission("s1", "Palmtree", string.Empty);
			});
			run.facade.SendNotification("guiEvent", new GuiVO { type = GuiVO.GUI_TYPE.SELECT_BUILDSLOT, buildSlotId = "s1" });
			Press("ModelInfoPanel/needBubble");
			Assert.Equal("s1", run.Proxy<BuildStateProxy>().currentBuildSlotId);
			Assert.True(run.Proxy<BuildStateProxy>().isMicroBuild);
		}

		[Fact]
		public void AClickedRebuildBubbleIsTheOneRemoved()
		{
			Open((data, models) => {
				Build(data, models, "s1", "31008_Mech");
				data.AddNewRebuildMission("s1", "31008_Mech");
				data.AddNewRebuildSKUMission("s1", "31008");
			});
			Zoom(1);
			GameObject reward = Gui("IslandPanel/RewardBubble_s1");
			// Each pressed rebuild bubble must be destroyed, while the slot's reward bubble stays.
			foreach (string bubble in new[] { "RebuildHereBubblerebuildmission_s1", "RebuildSKUHereBubblerebuilSKUdmission_s1" })
			{
				GameObject pressed = Gui("IslandPanel/" + bubble);
				Press("IslandPanel/" + bubble);
				// Unity's == treats a destroyed object as null, so this checks destruction, which
				// Assert.Null on the reference would not.
				Assert.True(pressed == null);
			}
			Assert.True(reward != null);
		}

		[Fact]
		public void DraggingPastAnAreasEdgeLandsWhereTheDragLeads()
		{
			Open();
			Assert.True(run.RunUntil(() => Mode.mode == IslandEnum.MODE.AREA && island.GetComponentInChildren<CameraHolder>().state == CameraHolder.CAMERA_STATE.RESTRICTED));
			CameraHolder camera = island.GetComponentInChildren<CameraHolder>();
			// Drags at most 20 times, stopping once the camera's parent area is no longer west.
			for (int i = 0; i < 20 && camera.transform.parent.name == "west"; i++)
			{
				run.facade.SendNotification("input", new InputVO { type = InputVO.INPUT_TYPE.DRAG, posititon = new Vector2(400, 300), delta = new Vector2(0, -100), totalDelta = new Vector2(0, -100) });
				run.Frames(1);
			}
			// 20 past the east area's near edge (local x -90) in the drag's direction, not its centre.
			Assert.Equal("east", camera.transform.parent.name);
			// Compared to one decimal place.
			Assert.Equal(-70, camera.roamingPlaneOffset.x, 1);
		}

		[Fact]
		public void WavesStepAtTheirFramesPerSecond()
		{
			run = GameRun.Fresh();
			GameObject wave = new GameObject("Wave");
			MeshRenderer renderer = wave.AddComponent<MeshRenderer>();
			// An 8 by 1 sheet stepped at 30 frames per second over a single wave mesh.
			TextureAnimator waves = new GameObject("Waves").AddComponent<TextureAnimator>();
			waves.WaveMeshes = new[] { wave };
			waves.x = 8;
			waves.y = 1;
			waves.minAnimations = 1;
			waves.maxAnimations = 2;
			waves.FPS = 30;
			// At 30 frames per second the sheet has moved past its first tile within 6 frames.
			run.Frames(6);
			Assert.True(renderer.material.mainTextureOffset.x > 0);
		}

		// A started cloud machine with its cloud source.
		CloudMachine StartClouds()
		{
			run = GameRun.Start();
			GameObject go = new GameObject("Clouds");
			go.AddComponent<ParticleSystem>();
			// The particle system is added before CloudMachine, so the object already has one when
			// the machine runs.
			CloudMachine clouds = go.AddComponent<CloudMachine>();
			GameObject source = new GameObject("Cloud");
			source.AddComponent<MeshRenderer>();
			clouds.cloudSource = source.AddComponent<Cloud>();
			// Two frames let the machine start and fill its particles.
			run.Frames(2);
			return clouds;
		}

		[Fact]
		public void EveryCloudHasItsOwnParticle()
		{
			CloudMachine clouds = StartClouds();
			ParticleSystem.Particle[] parts = GameRun.Get<ParticleSystem.Particle[]>(clouds, "parts");
			// One particle for each sub cloud of each cloud, plus one more.
			Assert.Equal(clouds.numClouds * clouds.numSubClouds + 1, parts.Length);
			Assert.All(parts, p => Assert.True(p.startSize > 0));
		}

		[Fact]
		public void TheWindBlowsInARandomHorizontalDirection()
		{
			// winddir is read by name from the machine; a horizontal direction has no y part, and
			// z is expected to be non-zero.
			Vector3 wind = GameRun.Get<Vector3>(StartClouds(), "winddir");
			Assert.Equal(0f, wind.y);
			Assert.NotEqual(0f, wind.z);
		}
	}
}

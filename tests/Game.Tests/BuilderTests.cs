/*
 * Drives the model builder end to end through GameRun. Each test starts the game, sends
 * changeScene to the home island and then a guiEvent build, repair or micro-build request, and
 * waits on the count of onSceneStart notifications. Tests then read the BrickGroup children of
 * ModelBuilder and move modules with Drag, which stands in for a pointer press by setting the
 * builder's private drag fields before sending drag and release input. They end with the continue
 * button and check WorldProxy, the saved game state and the buildModeEvent reports. Place gives
 * brick prefabs meshes so that modules have bounds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;
using view.components.build;
using view.components.gui;
using view.components.island;

namespace Game.Tests
{
	public class BuilderTests
	{
		[Fact]
		public void OpeningTheBuilderForASlotLaysOutTheModelLooseAroundItsLockedBaseWithTheCameraOnItsRail()
		{
			GameRun run = OpenBuilder(Request(GuiVO.GUI_TYPE.BUILD, "31012_FamilyHouse", "s1"));
			ModelBuildData data = run.Proxy<LegoModelProxy>().GetLegoModelVO("31012_FamilyHouse", false).modelBuildData;
			// A module that is not build-locked must start at its buildStartLocalPosition with its
			// bricks at theirs, draggable and not placed. A locked one must already be at its
			// final place and count as placed.
			foreach (ModuleData m in data.modules)
			{
				BrickGroup group = Group(m.id);
				Assert.Equal(m.bricks.Length, group.brickChildren.Length);
				Assert.Equal(m.buildLocked ? m.localPosition : m.buildStartLocalPosition, group.transform.localPosition);
				Assert.Equal(m.buildLocked, group.isPlacedCorrect);
				Assert.Equal(!m.buildLocked, group.dragable);
				foreach (Brick brick in group.brickChildren)
				{
					BrickData b = m.bricks.Single(d => d.id == brick.id);
					Assert.Equal(m.buildLocked ? b.localPosition : b.buildStartLocalPosition, brick.transform.localPosition);
				}
			}
			// The last progress report must give 4 modules in all and 1 placed, the locked base,
			// so three are left to drag.
			BuildModeVO progress = (BuildModeVO)run.Sent("buildModeEvent").Last();
			Assert.Equal(new[] { 4, 1 }, new[] { progress.modulesTotal, progress.modulesPlacedCorrect });
			// The camera rides the model's rail, 12 up around it.
			CameraHolder holder = Builder().GetComponentInChildren<CameraHolder>();
			Assert.Equal(data.camera.path, holder.GetCameraPath());
			// Thirty frames let the holder move onto the rail before its height is read; the
			// height is compared to 3 decimal places.
			run.Frames(30);
			Assert.Equal(12f, holder.transform.position.y, 3);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void ALayoutPlacesItsBricksTheSameWhereTheDecimalSeparatorIsAComma()
		{
			// Under de-DE a comma is the decimal separator, so the dotted numbers in the bone
			// transformation come out right only if the loader parses them independently of the
			// current culture.
			GameRun.Fresh();
			LegoModelVO model = new LegoModelVO("layout");
			// Registers a brick object under 3001, the designID that the LXFML's one Part asks
			// for.
			model.AddBrick("3001", new GameObject("3001"));
			model.modelLxfData = new DataWrapper.ModelLxfData();
			model.modelLxfData.rawLxfmlText = "<LXFML><Bricks><Brick><Part designID=\"3001\" materials=\"21\" refID=\"0\">"
				+ "<Bone transformation=\"1,0,0,0,1,0,0,0,1,1.5,0.25,-2.5\"/></Part></Brick></Bricks></LXFML>";
			GameObject parent = new GameObject("layout");
			Assert.True(GameRun.InCulture("de-DE", () => ModelFactory.Instance.LoadLxfml(model, parent)));
			// The bone's first nine numbers form an identity rotation and the last three give the
			// offset (1.5, 0.25, -2.5); the expected world position has x negated to -1.5.
			Assert.Equal(new Vector3(-1.5f, 0.25f, -2.5f), parent.GetComponentInChildren<Brick>().transform.position);
		}

		[Fact]
		public void AModelsBoundsHoldItsMeshesWhereTheyAre()
		{
			GameRun.Fresh();
			GameObject model = new GameObject("model");
			model.transform.position = new Vector3(5, 0, 0);
			Mesh mesh = new Mesh();
			mesh.bounds = new Bounds(new Vector3(0, 1, 0), new Vector3(2, 2, 2));
			model.AddComponent<MeshFilter>().sharedMesh = mesh;
			model.AddComponent<MeshRenderer>();
			// Mesh bounds centred at (0,1,0) on an object at (5,0,0) must come out centred at
			// (5,1,0) with size 2 unchanged, so GetAllBounds has to apply the object's position.
			Bounds bounds = ModelFactory.Instance.GetAllBounds(model);
			Assert.Equal(new Vector3(5, 1, 0), bounds.center);
			Assert.Equal(new Vector3(2, 2, 2), bounds.size);
		}

		[Fact]
		public void ADraggedModuleSnapsInOnlyNearItsPlaceAfterItsDependenciesAndOtherwiseGoesBack()
		{
			GameRun run = OpenBuilder(Request(GuiVO.GUI_TYPE.BUILD, "31012_FamilyHouse", "s1"));
			BrickGroup roof = Group("roof"), door = Group("door"), walls = Group("walls");
			Vector3 roofStart = roof.transform.position, doorStart = door.transform.position;

			// The roof needs the walls first.
			Drag(run, roof, roof.startPosition);
			Assert.False(roof.isPlacedCorrect);
			Assert.Equal(roofStart, roof.transform.position);
			// Out of the build area it goes back; on free ground in it, it stays there.
			Vector3 camera = Camera.main.transform.position;
			Drag(run, door, new Vector3(camera.x * 0.7f, 0, camera.z * 0.7f));
			Assert.False(door.isPlacedCorrect);
			Assert.Equal(doorStart, door.transform.position);
			Drag(run, door, new Vector3(6, 0, 6));
			Assert.NotEqual(doorStart, door.transform.position);
			// A module left on free ground records that spot as lastPlacedPos, and the next Drag
			// picks it up from there.
			Assert.Equal(door.lastPlacedPos, door.transform.position);

			// Once snapped in, the group is locked: no longer draggable, and each brick sits at
			// its BrickData.localPosition instead of the loose layout.
			Drag(run, walls, walls.startPosition);
			Assert.True(walls.isPlacedCorrect);
			Assert.False(walls.dragable);
			Assert.Equal(walls.startPosition, walls.transform.position);
			Assert.All(walls.brickChildren, b => Assert.Equal(b.brickdata.localPosition, b.transform.localPosition));
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void EachPlacedModuleIsReportedAndContinueOnTheFinishedModelBuildsItOnTheIslandSlot()
		{
			GameRun run = OpenBuilder(Request(GuiVO.GUI_TYPE.BUILD, "31012_FamilyHouse", "s1"));
			BuildModePanel panel = UnityEngine.Object.FindObjectOfType<BuildModePanel>();
			// Walls go before the roof, since the roof is refused until the walls are in.
			foreach (string id in new[] { "walls", "door", "roof" })
			{
				Drag(run, Group(id), Group(id).startPosition);
			}
			// There is one report on opening (the base) and then one for each of the three drags.
			Assert.Equal(new[] { 1, 2, 3, 4 }, run.Sent("buildModeEvent").Select(p => ((BuildModeVO)p).modulesPlacedCorrect));
			Assert.True(ContinueShown(panel));

			panel.OnContinueButtonPress();
			BackOnTheIsland(run);
			Assert.Equal("31012_FamilyHouse", run.Proxy<WorldProxy>().currentIsland.GetBuildSlotData("s1").modelGameData.id);
			Assert.StartsWith("31012_FamilyHouse", Slot("s1").model.name);
			// And saved.
			Assert.Contains("31012_FamilyHouse", File.ReadAllText(Path.Combine(run.dataPath, "GameState/user1/GameState")));
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void RepairingASlotLaysOutOnlyItsBrokenModulesAndFinishingRepairsIt()
		{
			// The callback runs before the home island opens, so slot s1 already holds the built
			// model with 2 broken modules when the repair request comes.
			GameRun run = OpenBuilder(Request(GuiVO.GUI_TYPE.REPAIR, "31012_FamilyHouse", "s1"), (island, models) => {
				island.SetModelBuild("s1", models.GetLegoModelGameData("31012_FamilyHouse"));
				island.GetBuildSlotData("s1").brokenModules = 2;
			});
			// The repair order breaks the roof first, then the door.
			Assert.Equal(new[] { "door", "roof" }, Builder().GetComponentsInChildren<BrickGroup>().Where(g => !g.isPlacedCorrect).Select(g => g.id).OrderBy(id => id));
			Assert.Equal(Group("walls").startPosition, Group("walls").transform.position);

			// debugBuildModel finishes every remaining module at once (see
			// TheDebugBuildFinishesTheModelAtOnce), so no drags are needed.
			run.facade.SendNotification("debugBuildModel");
			UnityEngine.Object.FindObjectOfType<BuildModePanel>().OnContinueButtonPress();
			BackOnTheIsland(run);
			BuildslotData slot = run.Proxy<WorldProxy>().currentIsland.GetBuildSlotData("s1");
			Assert.Equal(0, slot.brokenModules);
			Assert.Equal("31012_FamilyHouse", slot.modelGameData.id);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void AMicroBuildComesBackToTheIslandToBePlaced()
		{
			// As the need bubble of a slot the player tapped asks for it.
			GameRun run = OpenBuilder(Request(GuiVO.GUI_TYPE.BUILD_MICRO_BUILD, "Palmtree", null), null, "s1");
			// The request carries no slot id; OpenBuilder taps s1 on the IngamePanel first.
			Assert.Equal(new[] { "top" }, Builder().GetComponentsInChildren<BrickGroup>().Where(g => !g.isPlacedCorrect).Select(g => g.id));

			run.facade.SendNotification("debugBuildModel");
			UnityEngine.Object.FindObjectOfType<BuildModePanel>().OnContinueButtonPress();
			BackOnTheIsland(run);
			// Single requires that finishing adds exactly one micro build to the island, and a
			// MicroBuildSlot with that id must exist and be moveable.
			MicrobuildData micro = run.Proxy<WorldProxy>().currentIsland.GetAllMicroBuildData().Single();
			Assert.Equal("Palmtree", micro.modelGameData.id);
			Assert.True(micro.moveable);
			Assert.True(UnityEngine.Object.FindObjectsOfType<MicroBuildSlot>().Single(s => s.id == micro.id).moveable);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void TheDebugBuildFinishesTheModelAtOnce()
		{
			GameRun run = OpenBuilder(Request(GuiVO.GUI_TYPE.BUILD, "31012_FamilyHouse", "s1"));
			run.facade.SendNotification("debugBuildModel");
			// With no drag sent, every module must count as placed at its final localPosition,
			// bricks included.
			Assert.All(run.Proxy<LegoModelProxy>().GetLegoModelVO("31012_FamilyHouse", false).modelBuildData.modules, m => {
				Assert.True(Group(m.id).isPlacedCorrect);
				Assert.Equal(m.localPosition, Group(m.id).transform.localPosition);
				Assert.All(Group(m.id).brickChildren, b => Assert.Equal(b.brickdata.localPosition, b.transform.localPosition));
			});
			Assert.True(ContinueShown(UnityEngine.Object.FindObjectOfType<BuildModePanel>()));
		}

		// A mesh for each blank brick, so that modules have bounds.
		static void Place(string scene, GameObject root)
		{
			// Every scene is placed as usual, and only ModelBuilder gets more.
			IslandScene.Place(scene, root);
			if (scene != "ModelBuilder")
			{
				return;
			}
			// The stub Resources caches each loaded prefab by file, so the meshes added here stay
			// on the same objects the builder later loads from Bricks. Each brick gets a 1.6 x
			// 0.96 x 1.6 box centred on its origin.
			foreach (GameObject brick in Resources.LoadAll("Bricks", typeof(GameObject)))
			{
				Mesh mesh = new Mesh();
				mesh.bounds = new Bounds(Vector3.zero, new Vector3(1.6f, 0.96f, 1.6f));
				brick.AddComponent<MeshFilter>().sharedMesh = mesh;
				brick.AddComponent<MeshRenderer>();
			}
		}

		static GuiVO Request(GuiVO.GUI_TYPE type, string modelId, string slotId)
		{
			GuiVO request = new GuiVO();
			request.type = type;
			request.legoModelId = modelId;
			request.buildSlotId = slotId;
			return request;
		}

		// Starts the game on the home island and asks there for a build as the island GUI does.
		static GameRun OpenBuilder(GuiVO request, Action<IslandData, LegoModelProxy> state = null, string tapSlot = null)
		{
			// Place is passed as the scene placer, so brick meshes exist by the time ModelBuilder
			// opens.
			GameRun run = GameRun.Start(null, Place);
			if (state != null)
			{
				// State changes go in before the island scene starts, so the island is built from
				// them.
				state(run.Proxy<WorldProxy>().currentIsland, run.Proxy<LegoModelProxy>());
			}
			ChangeSceneVO island = new ChangeSceneVO();
			island.SceneId = "HomeIsland";
			run.facade.SendNotification("changeScene", island);
			// The count of onSceneStart notifications is 2 once the island has started, 3 in the
			// builder and 4 back on the island (see BackOnTheIsland); each wait must succeed.
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 2));
			if (tapSlot != null)
			{
				// After the tap, 40 frames let the island's response play out before the request
				// is sent.
				UnityEngine.Object.FindObjectOfType<IngamePanel>().OnBuildSlotClicked(run.Proxy<WorldProxy>().currentIsland.GetBuildSlotData(tapSlot));
				run.Frames(40);
			}
			run.facade.SendNotification("guiEvent", request);
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 3));
			Assert.Equal("ModelBuilder", run.Proxy<NavigationProxy>().GetCurrentScene());
			return run;
		}

		static void BackOnTheIsland(GameRun run)
		{
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 4));
			Assert.Equal("HomeIsland", run.Proxy<NavigationProxy>().GetCurrentScene());
		}

		static ModelBuilder Builder()
		{
			return UnityEngine.Object.FindObjectOfType<ModelBuilder>();
		}

		static BrickGroup Group(string id)
		{
			// Single throws unless exactly one group has the id, which also checks the layout.
			return Builder().GetComponentsInChildren<BrickGroup>().Single(g => g.id == id);
		}

		static BuildSlot Slot(string id)
		{
			return UnityEngine.Object.FindObjectsOfType<BuildSlot>().Single(s => s.id == id);
		}

		static bool ContinueShown(BuildModePanel panel)
		{
			// Reads the panel's private continueButton; activeSelf is the button's own flag,
			// whatever its parents' state.
			return GameRun.Get<UIWidget>(panel, "continueButton").gameObject.activeSelf;
		}

		// Physics hits nothing here, so the press on the module is what HandleInput does when the
		// ray hits it (ModelBuilder.cs:207-229): a loose module's bricks go together, an assembled
		// one is picked up where it rests. The drag to the screen point of a world position and
		// the release then come as "input", and the frames run out the tweens.
		static void Drag(GameRun run, BrickGroup group, Vector3 to)
		{
			// A loose group of several bricks is assembled first, with 60 as the RunUntil limit; a
			// single brick or an assembled group skips this.
			if (!group.isAssembled && !group.singleBrick)
			{
				group.PlaceBricksCorrect();
				Assert.True(run.RunUntil(() => group.isAssembled, 60));
			}
			ModelBuilder builder = Builder();
			// A zero offset makes the group follow the dragged point itself, on a horizontal plane
			// through the spot where it rests.
			GameRun.Set(builder, "dragTarget", group);
			// The position is set first because the plane below is built through the group's
			// position.
			group.transform.position = group.lastPlacedPos;
			GameRun.Set(builder, "dragOffset", Vector3.zero);
			GameRun.Set(builder, "dragPlane", new Plane(Vector3.up, group.transform.position));

			InputVO drag = new InputVO();
			drag.type = InputVO.INPUT_TYPE.DRAG;
			// The target goes in as its screen point through the main camera, as a pointer would
			// give it.
			drag.posititon = Camera.main.WorldToScreenPoint(to);
			run.facade.SendNotification("input", drag);
			InputVO release = new InputVO();
			release.type = InputVO.INPUT_TYPE.DRAG;
			release.posititon = drag.posititon;
			// The same point with onUp set ends the drag there.
			release.onUp = true;
			run.facade.SendNotification("input", release);
			run.Frames(40);
		}
	}
}

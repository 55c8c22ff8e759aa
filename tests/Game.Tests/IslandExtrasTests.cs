/*
 * Drives the game on HomeIsland through the notifications and taps a player causes, then checks
 * proxy data, scene objects and the notifications GameRun records. Each test starts from Island(),
 * which places IslandScene's content plus this class's extras, presses play and waits for the
 * second scene start. After each tap or GUI event, helpers advance a fixed number of frames. Debug
 * notifications and trips through ModelBuilder reload the island, so Island objects found before
 * such a step are looked up again afterwards. Each test ends by checking that only the known
 * scene-content exceptions were logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using model;
using model.vo;
using model.vo.island;
using view;
using view.components;
using view.components.gui;
using view.components.island;

namespace Game.Tests
{
	public class IslandExtrasTests
	{
		[Fact]
		public void MicroBuildsAreChosenBuiltMovedByTheirBubblesAcceptedAndDeleted()
		{
			// Island() has already counted two onSceneStart notifications.
			GameRun run = Island();
			// Each debug completion reloads the island and waits for it, so five missions means
			// five reloads.
			Complete(run, 5);
			// Mission 15 asks for a palm tree beside s1.
			IslandData data = run.Proxy<WorldProxy>().currentIsland;
			Gui(run, GuiVO.GUI_TYPE.SELECT_BUILDSLOT, "s1");
			MicroBuildPanel panel = Gui<MicroBuildPanel>();

			BuildMicro(run, "Palmtree");
			// Looked up only after BuildMicro, because the trip through ModelBuilder replaces the
			// island scene.
			Island island = UnityEngine.Object.FindObjectOfType<Island>();
			Assert.True(island.GetAllMicrobuilds().Single().moveable);
			// Deleting clears both the island data's micro builds and the scene object.
			Press(run, GameRun.Get<BuildButton>(panel, "deleteButton"));
			Assert.Empty(data.GetAllMicroBuildData());
			Assert.Empty(island.GetAllMicrobuilds());

			BuildMicro(run, "Palmtree");
			// Looked up again, since the second BuildMicro loaded another island scene.
			island = UnityEngine.Object.FindObjectOfType<Island>();
			MicroBuildSlot micro = island.GetAllMicrobuilds().Single();
			Assert.NotNull(Shown(panel, "AttentionBubble_s1"));
			// A drag beside s1: the micro build follows the finger, then the island tells of the move.
			micro.transform.position = island.GetBuildSlot("s1").transform.position + new Vector3(5, 0, 0);
			// OnMoveMicroBuild is a field of Island read by reflection and called with the micro
			// build's id, as the island does when a drag ends.
			GameRun.Get<Delegate>(island, "OnMoveMicroBuild").DynamicInvoke(micro.id);
			// Two frames let the move be handled before the slot link is checked.
			run.Frames(2);
			Assert.Contains("s1", data.GetmicrobuildData(micro.id).connectedBuildSlotIds);
			// Shown returns null when no active button has that name, so this also checks that the
			// happy bubble is up once the micro build is linked to s1.
			Press(run, Shown(panel, "HappyBubble_s1"));
			Assert.Contains(run.Sent("guiEvent"), g => ((GuiVO)g).type == GuiVO.GUI_TYPE.PLACE_MICRO_BUILD);
			Assert.False(micro.moveable);
			Assert.True(data.GetMissionData("15").isCompleted);
			AssertOnlySceneContentExceptions(run);
		}

		[Fact]
		public void TheMapTravelsToABoughtIslandAndBuysAnotherOnlyWithEnoughBricks()
		{
			GameRun run = Island();
			// The unlock reloads the island, which is the third onSceneStart.
			Send(run, "debugUnlockAllIslands");
			MapPanel map = Gui<MapPanel>();
			// switchButton is held as a UIWidget, so its BuildButton is fetched to open the map.
			Press(run, GameRun.Get<UIWidget>(map, "switchButton").GetComponent<BuildButton>());
			Assert.True(map.mapVisible);

			// Button also searches inactive children, so it finds map buttons whether or not they
			// are shown.
			Press(run, Button(map, "DesertIsland_button"));
			BuyIslandPanel buy = Gui<BuyIslandPanel>();
			Assert.True(buy.IsOpen());
			Assert.False(GameRun.Get<BuildButton>(buy, "buyButton").gameObject.activeSelf);
			Assert.True(GameRun.Get<UIWidget>(buy, "cantAffordWidget").gameObject.activeSelf);
			Assert.Single(run.Sent("onIslandExitClicked"));
			Press(run, GameRun.Get<BuildButton>(buy, "closeButton"));
			Assert.False(buy.IsOpen());

			// After these 20 bricks the purchase succeeds, and the balance checked below is what
			// is left.
			run.Proxy<EconomyProxy>().AddBricks(20);
			Press(run, GameRun.Get<UIWidget>(map, "switchButton").GetComponent<BuildButton>());
			Press(run, Button(map, "DesertIsland_button"));
			Press(run, GameRun.Get<BuildButton>(buy, "buyButton"));
			Assert.True(run.Proxy<WorldProxy>().getIsland("DesertIsland").isBought);
			Assert.Equal(5, run.Proxy<EconomyProxy>().currentBricks);
			// The run's data folder holds exactly one file under GameState, and it names the new
			// current island.
			Assert.Contains("ci=\"DesertIsland\"", File.ReadAllText(Directory.GetFiles(Path.Combine(run.dataPath, "GameState"), "*", SearchOption.AllDirectories).Single()));
			// The count of 4 is two starts from Island(), one from the unlock reload, and one from
			// the travel to DesertIsland; going home makes 5.
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 4));
			Assert.Equal("DesertIsland", run.Proxy<NavigationProxy>().GetCurrentScene());

			Press(run, GameRun.Get<UIWidget>(map, "switchButton").GetComponent<BuildButton>());
			Press(run, Button(map, "HomeIsland_button"));
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 5));
			Assert.Equal("HomeIsland", run.Proxy<NavigationProxy>().GetCurrentScene());
			AssertOnlySceneContentExceptions(run);
		}

		[Fact]
		public void MissionRewardsShowTheSkuTheDecorationAndTheBlueprintThenTheIslandGoesOn()
		{
			int singles = 0;
			int alls = 0;
			GameRun run = Island();
			SKUAwardPanel skuPanel = Gui<SKUAwardPanel>();
			// These counters follow the SKU award panel's animations: one per model, then one for
			// the whole award.
			skuPanel.OnSingleAwardAnimationComplete += (s, e) => singles++;
			skuPanel.OnAllAwardAnimationComplete += (s, e) => alls++;
			Complete(run, 6);
			IslandData data = run.Proxy<WorldProxy>().currentIsland;
			// Mission 16 asks for the boat on the empty s5 and gives the set 31019 (two models).
			Gui(run, GuiVO.GUI_TYPE.SELECT_BUILDSLOT, "s5");
			Assert.Equal("s5", Gui<BlueprintPanel>().currentBuildslotData.id);
			// Builder presses the boat's blueprint button to open ModelBuilder, then debug-builds
			// and returns.
			Builder(run, () => Press(run, Gui<BlueprintPanel>().GetComponentsInChildren<BuildButton>().Single(b => b.id == "31042_Boat")));
			Assert.True(data.GetMissionData("16").isCompleted);
			Assert.True(run.RunUntil(() => alls == 1));
			// The set has two models, so two single animations come before the one for all.
			Assert.Equal(2, singles);
			Assert.True(run.RunUntil(() => !skuPanel.gameObject.activeSelf));
			// Then mission 14's decoration and island rewards, and the island takes input again.
			Assert.True(run.RunUntil(() => data.GetMissionData("14").rewards.All(r => r.hasBeenAwarded)));
			Assert.False(Gui<IslandPanel>().islandPanelLocked);

			// A dynamic mission on s1 asks for a flower bed and gives the bench's blueprint.
			int windows = 0;
			GameRun.Get<SKUAwardItem>(Gui<IslandPanel>(), "rewardMicroBuildWindow").OnAnimationDone += (s, e) => windows++;
			data.AddNewMicroBuildMission("s1", "Flowerbed", "Bench");
			Send(run, "debugCompleteCurrentMission");
			RewardData blueprint = data.GetDynamicMissions().Single().rewards.Single(r => r.type == RewardEnum.REWARDTYPE.BLUEPRINT);
			Assert.True(run.Proxy<PlayerProxy>().HasModel("Bench"));
			Assert.True(run.RunUntil(() => windows == 1));
			Assert.True(blueprint.hasBeenAwarded);
			// iTween.Launch adds an iTween component and Kill removes it when done, so its
			// presence means a tween is running on the switch button.
			Assert.NotNull(GameRun.Get<BuildButton>(Gui<MicroBuildPanel>(), "switchButton").GetComponent<iTween>());
			Assert.False(Gui<IslandPanel>().islandPanelLocked);
			AssertOnlySceneContentExceptions(run);
		}

		[Fact]
		public void AchievementsSlideInOneAfterTheOther()
		{
			GameRun run = Island();
			AchivementPanel panel = Gui<AchivementPanel>();
			UILabel label = panel.GetComponentInChildren<UILabel>();
			Transform holder = panel.transform.Find("AchivementHolder");
			// The holder is placed out at 280. The final tween step lerps with percent 1, which
			// lands exactly on the target, so the == checks below can succeed.
			holder.localPosition = new Vector3(280, 0, 0);
			// Bricks picked up on the island pass the milestones 100 and 500 at once.
			run.Proxy<EconomyProxy>().AddBricks(500);
			// Both milestones are sent at once. The label shows 100 first and 500 after the holder
			// slides in and back out, which leaves the queue empty.
			Assert.Equal(2, run.Sent("achivement").Count);
			Assert.Equal("100", label.text);
			Assert.True(panel.transform.Find("AchivementHolder/bricks").gameObject.activeSelf);
			Assert.True(run.RunUntil(() => holder.localPosition.x == 0));
			Assert.True(run.RunUntil(() => holder.localPosition.x == 280));
			Assert.Equal("500", label.text);
			Assert.False(panel.HasAchivementQue());
			AssertOnlySceneContentExceptions(run);
		}

		[Fact]
		public void VehiclesAndCreaturesMoveOnAndKeepTheirWayAcrossScenes()
		{
			GameRun run = Island();
			Complete(run, 4);
			BuildslotData slot = run.Proxy<WorldProxy>().currentIsland.GetBuildSlotData("s3");
			Island island = UnityEngine.Object.FindObjectOfType<Island>();
			Creature bunny = island.GetBuildSlot("s2").model.GetComponent<Creature>();
			// The bunny must be walking and more than 20 units from its slot.
			Assert.True(run.RunUntil(() => bunny.State == Creature.CreatureState.WALKING && Vector3.Distance(bunny.transform.position, island.GetBuildSlot("s2").transform.position) > 20));
			// The biplane on s3 is sent off from its info panel.
			Gui(run, GuiVO.GUI_TYPE.SELECT_BUILDSLOT, "s3");
			Press(run, GameRun.Get<BuildButton>(Gui<ModelInfoPanel>(), "moveButton"));
			Vehicle plane = island.GetBuildSlot("s3").model.GetComponent<Vehicle>();
			Assert.True(slot.isMoving);
			// The wait ends on the plane's third sub-route in patrol state, and its position is
			// saved for comparison after the reload.
			Assert.True(run.RunUntil(() => plane.CurrentSubRouteIndex == 2 && plane.State == Creature.CreatureState.PATROL));
			Vector3 planeAt = plane.transform.position;
			Vector3 bunnyAt = bunny.transform.position;

			Send(run, "debugCompleteCurrentMission");
			island = UnityEngine.Object.FindObjectOfType<Island>();
			plane = island.GetBuildSlot("s3").model.GetComponent<Vehicle>();
			// After the reload the new plane keeps its route, sub-route index and position within
			// 10 units, and so does the bunny.
			Assert.Equal("r1", plane.CurrentRoute);
			Assert.Equal(2, plane.CurrentSubRouteIndex);
			Assert.True(Vector3.Distance(plane.transform.position, planeAt) < 10);
			Assert.True(Vector3.Distance(island.GetBuildSlot("s2").model.transform.position, bunnyAt) < 10);
			Assert.True(run.RunUntil(() => slot.moveMissionComplete));
			Assert.False(slot.isMoving);
			// Once the move mission is done, the plane sits exactly on its slot.
			Assert.Equal(island.GetBuildSlot("s3").transform.position, plane.transform.position);
			Assert.True(slot.hasReward);
			AssertOnlySceneContentExceptions(run);
		}

		[Fact]
		public void RebuildBubblesOpenTheSetPickerThatBuildsAnotherModelOfTheSetWithinItsPrice()
		{
			GameRun run = Island();
			Complete(run, 1);
			IslandData data = run.Proxy<WorldProxy>().currentIsland;
			// Villa is the only model of the picks below that is awarded here.
			run.Proxy<PlayerProxy>().AwardModel("31012_Villa");
			// Dynamic missions as WorldProxy adds them: another model of the set on s1, or one of
			// the set 31035 (15 bricks; the player has the 10 of mission 10).
			data.AddNewRebuildMission("s1", "31012_FamilyHouse");
			data.AddNewRebuildSKUMission("s1", "31035");
			InputVO zoom = new InputVO();
			zoom.type = InputVO.INPUT_TYPE.ZOOM;
			zoom.zoomDelta = 1;
			run.facade.SendNotification("input", zoom);
			run.Frames(60);
			BuildMissionsPanel picker = Gui<BuildMissionsPanel>();

			Press(run, Shown(Gui<IslandPanel>(), "RebuildSKUHereBubblerebuilSKUdmission_s1"));
			Pick(run, picker, "31035_BeachHut");
			Press(run, Shown(Gui<IslandPanel>(), "RebuildHereBubblerebuildmission_s1"));
			Pick(run, picker, "31012_FamilyHouse");
			// Neither the BeachHut pick nor the FamilyHouse pick sent a BUILD gui event; only the
			// Villa pick goes on to the builder.
			Assert.DoesNotContain(run.Sent("guiEvent"), g => ((GuiVO)g).type == GuiVO.GUI_TYPE.BUILD);
			Builder(run, () => Pick(run, picker, "31012_Villa"));
			Assert.Equal("31012_Villa", data.GetBuildSlotData("s1").modelGameData.id);
			// Exactly one of the dynamic missions is completed.
			Assert.Single(data.GetDynamicMissions(), m => m.isCompleted);
			AssertOnlySceneContentExceptions(run);
		}

		// The game on HomeIsland, its level and GUI content placed.
		static GameRun Island()
		{
			// The callback runs for each scene before its root wakes, IslandScene's content first.
			GameRun run = GameRun.Start(placing: (scene, root) => {
				IslandScene.Place(scene, root);
				Place(scene, root);
			});
			run.PressPlay();
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 2));
			return run;
		}

		// What the GUI holds beyond IslandScene: the SKU award panel's items and the set picker's buttons.
		static void Place(string scene, GameObject root)
		{
			// Only Bootstrap carries these GUI panels.
			if (scene != "Bootstrap")
			{
				return;
			}
			SKUAwardPanel skuPanel = root.GetComponentInChildren<SKUAwardPanel>(true);
			for (int i = 0; i < 3; i++)
			{
				GameObject item = GameRun.Child("Item" + i, skuPanel.transform);
				item.AddComponent<UIWidget>();
				// Three items go into the panel's private list, enough for the two models awarded
				// in the reward test.
				GameRun.Get<List<SKUAwardItem>>(skuPanel, "_awardItems").Add(item.AddComponent<SKUAwardItem>());
			}
			BuildMissionsPanel picker = root.GetComponentInChildren<BuildMissionsPanel>(true);
			// Replaces the picker's button list with three new buttons.
			GameRun.Set(picker, "_buttons", Enumerable.Range(0, 3).Select(i => GameRun.Child("Button" + i, picker.transform).AddComponent<BuildMissionModelItemButton>()).ToList());
		}

		// A tap on the picker's button of that model.
		static void Pick(GameRun run, BuildMissionsPanel picker, string modelId)
		{
			// Single throws unless exactly one active button holds that model.
			BuildMissionModelItemButton button = GameRun.Get<List<BuildMissionModelItemButton>>(picker, "_buttons").Single(b => b.gameObject.activeSelf && GameRun.Get<model.vo.legomodel.ModelGameData>(b, "_modelData").id == modelId);
			// The click reaches the button's trigger as an OnClick message to its object.
			GameRun.Get<UIEventTrigger>(button, "_button").gameObject.SendMessage("OnClick");
			run.Frames(15);
		}

		// Sends a notification that reloads the island and waits for it to start again.
		static void Send(GameRun run, string name)
		{
			// Opens waits for a new onSceneStart, so this suits only notifications that reload a
			// scene.
			run.Opens(() => run.facade.SendNotification(name));
		}

		// Completes the island's open missions in order, as the debug menu does.
		static void Complete(GameRun run, int missions)
		{
			for (int i = 0; i < missions; i++)
			{
				// Each call waits for the reload before sending the next.
				Send(run, "debugCompleteCurrentMission");
			}
		}

		// What the island's bubbles and panels send.
		static void Gui(GameRun run, GuiVO.GUI_TYPE type, string slotId)
		{
			GuiVO vo = new GuiVO();
			vo.type = type;
			vo.buildSlotId = slotId;
			run.facade.SendNotification("guiEvent", vo);
			// The 60 frames give the panels time to open.
			run.Frames(60);
		}

		// The micro build list, a pick, and the model builder's leg.
		static void BuildMicro(GameRun run, string modelId)
		{
			Press(run, GameRun.Get<BuildButton>(Gui<MicroBuildPanel>(), "switchButton"));
			BlueprintPanel list = Gui<BlueprintPanel>();
			Assert.True(list.isShowingMicrobuilds);
			// Counted before the build so that the wait below sees a new notification.
			int moved = run.Sent("moveMicroBuild").Count;
			Builder(run, () => Press(run, list.GetComponentsInChildren<BuildButton>().Single(b => b.id == modelId)));
			// Back on the island, the new micro build is handed over for placing.
			Assert.True(run.RunUntil(() => run.Sent("moveMicroBuild").Count > moved));
			run.Frames(2);
		}

		// The model builder, opened by start(), builds the model at once (its debug build) and
		// continues back to the island.
		static void Builder(GameRun run, Action start)
		{
			run.Opens(start);
			// The first leg must end in ModelBuilder, and the second Opens waits for the island to
			// start again.
			Assert.Equal("ModelBuilder", run.Proxy<NavigationProxy>().GetCurrentScene());
			run.Opens(() => {
				run.facade.SendNotification("debugBuildModel");
				Gui<BuildModePanel>().OnContinueButtonPress();
			});
		}

		static void AssertOnlySceneContentExceptions(GameRun run)
		{
			// The creatures' blank models have no walk animation.
			run.exceptions.RemoveAll(e => e.Contains("BunnyHack.Update"));
			run.AssertOnlySceneContentExceptions();
		}

		// A tap on an NGUI button: press, release, then the button's own animation.
		static void Press(GameRun run, BuildButton button)
		{
			// A hidden button fails here with its name rather than being pressed.
			Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown");
			button.UIEventTriggerOnPress();
			button.UIEventTriggerOnRelease();
			// The 15 frames cover the button's own animation.
			run.Frames(15);
		}

		static BuildButton Shown(Component panel, string name)
		{
			return panel.GetComponentsInChildren<BuildButton>().SingleOrDefault(b => b.name == name);
		}

		static BuildButton Button(Component panel, string name)
		{
			// Throws when no child, shown or hidden, has that name.
			return panel.GetComponentsInChildren<BuildButton>(true).First(b => b.name == name);
		}

		static T Gui<T>() where T : Component
		{
			// The GUI root is found by the name MainGui, and inactive panels are searched too.
			return GameObject.Find("MainGui").GetComponentInChildren<T>(true);
		}
	}
}

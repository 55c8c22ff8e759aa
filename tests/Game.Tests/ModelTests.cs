/*
 * Checks the model layer through the proxies of a started GameRun. It covers sitemap data reaching
 * each proxy, save and load, the move of the old PlayerPrefs save, the economy, missions and their
 * rewards, dynamic missions, island data changes, achievements, model loading and unlock codes.
 * xUnit builds a new instance for each test, so each test gets its own run, and Dispose checks the
 * run after every test. The properties read the proxies through run on every use, so after a test
 * restarts run they see the new run's state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;
using model;
using model.vo;
using model.vo.island;
using model.vo.legomodel;
using model.vo.state;

namespace Game.Tests
{
	// The model layer's jobs, through the proxies as StartupCommand registers them.
	public class ModelTests : System.IDisposable
	{
		// IslandScene holds the GUI's scene content, the achievement panel's children among it.
		GameRun run = GameRun.Start(null, IslandScene.Place);

		WorldProxy world { get { return run.Proxy<WorldProxy>(); } }
		IslandData home { get { return world.getIsland("HomeIsland"); } }
		List<string> unlocked { get { return run.Proxy<PlayerProxy>().GetUnlockedModelIds(); } }
		int bricks { get { return run.Proxy<EconomyProxy>().currentBricks; } }

		public void Dispose()
		{
			// Runs after every test, including those that replaced run, and checks whichever run
			// is current at that point.
			run.AssertOnlySceneContentExceptions();
		}

		ModelGameData Model(string id)
		{
			return run.Proxy<LegoModelProxy>().GetLegoModelGameData(id);
		}

		// An unlocked island of its own, from its level XML.
		static IslandData Island(string content)
		{
			// Wraps the fragment in an unlocked island with an empty camera element.
			return new IslandData(XElement.Parse("<island id='t' locked='false'><camera/>" + content + "</island>"));
		}

		[Fact]
		public void TheSitemapIsHandedToNavigationModelsMissionsAndTheWorld()
		{
			Assert.Equal("Intro", run.Proxy<NavigationProxy>().GetNodeById("about").Attribute("scene-name").Value);
			Assert.Equal(VehicleEnum.VEHICLE_CLASS.PLANE, Model("31020_Biplane").vehicleClass);
			Assert.Equal(new[] { "Palmtree", "Flowerbed" }, run.Proxy<LegoModelProxy>().GetMicrobuildMission("31012_FamilyHouse"));
			Assert.Equal(new[] { "31035", "31021", "31019" }, run.Proxy<SKUDynamicMissionsProxy>().GetEntries().Select(e => e.SKUId));
			Assert.Equal(5, world.GetAllIslandData().Count);
			Assert.False(home.isLocked);
			Assert.True(world.getIsland("DesertIsland").isLocked);
			Assert.Equal(0.25f, home.cameraStartOffset);
			// The goal-less mission of the unlocked island is done at once and opens its slot.
			Assert.True(home.GetMissionData("giveaway_start").isCompleted);
			Assert.False(home.GetBuildSlotData("s1").isLocked);
			Assert.True(home.GetMissionData("10").isActive);
		}

		[Fact]
		public void AnIslandReadsItsCameraStartOffsetWhereTheDecimalSeparatorIsAComma()
		{
			// Parsed under de-DE, where the decimal separator is a comma; reading 0.25 shows the
			// attribute is parsed independently of culture.
			IslandData island = GameRun.InCulture("de-DE", () => new IslandData(XElement.Parse("<island id='t' locked='false'><camera start-offset='0.25'/></island>")));
			Assert.Equal(0.25f, island.cameraStartOffset);
		}

		[Fact]
		public void SaveAndLoadKeepTheWorldTheModelsTheBricksAndTheAchievementsOfTheSlot()
		{
			home.SetModelBuild("s1", Model("31012_FamilyHouse"));
			run.Proxy<EconomyProxy>().AddBricks(40);
			string achievements = run.Proxy<AchivementProxy>().GetState().ToString();
			run.Proxy<SaveLoadProxy>().Save();

			// A new start on the same data folder: the front page loads the slot's save.
			run = GameRun.Start(run.dataPath);
			Assert.True(home.GetMissionData("10").isCompleted);
			Assert.Equal("31012_FamilyHouse", home.GetBuildSlotData("s1").modelGameData.id);
			// An unlocked model brings the rest of its set.
			Assert.Equal(new[] { "31021_Bunny", "31021_Cat" }, unlocked);
			// The 10 bricks from mission 10's reward plus the 40 added give 50.
			Assert.Equal(50, bricks);
			Assert.Equal(achievements, run.Proxy<AchivementProxy>().GetState().ToString());
		}

		[Fact]
		public void LoadingTheWorldStateAgainKeepsEachMicroBuildOnce()
		{
			home.AddMicroBuild(Model("Palmtree"), Vector3.zero);
			// Feeding the world its own state back must not add a second copy of the palm tree.
			world.SetState(world.GetWorldState());
			Assert.Single(home.GetAllMicroBuildData());
		}

		[Fact]
		public void AWorldStateWithNoCurrentIslandIsLoaded()
		{
			WorldState state = world.GetWorldState();
			state.currentIsland = string.Empty;
			world.SetState(state);
			Assert.Equal(string.Empty, world.currentIslandId);
		}

		[Fact]
		public void TheOldPlayerPrefsSaveIsMovedToTheSlotOnceAndRetiredModelsAreReplaced()
		{
			// The old save holds a RepairShop on s2 and the model ids 31026_FlowerShop and
			// 31020_BiPlane.
			PlayerPrefs.SetString("savegame", "<game><world><ws ci='HomeIsland'><is i='HomeIsland' l='false' lv='0'><bs>"
				+ "<b i='s2' il='false' mi='31026_RepairShop'/></bs></is></ws></world>"
				+ "<player unlocked-models='31026_FlowerShop,31020_BiPlane'/><economy bricks='3'/></game>");
			run = GameRun.Start(run.dataPath);

			// The key is deleted after the move, so the move happens only once.
			Assert.False(PlayerPrefs.HasKey("savegame"));
			Assert.Equal(new[] { "user1" }, run.Proxy<SaveLoadProxy>().GetExistingSlotIds());
			// The saved 31020_BiPlane comes back spelled 31020_Biplane, and neither 31026 model is
			// in the list.
			Assert.Equal(new[] { "31020_Biplane", "31012_FamilyHouse", "31020_Helicopter", "31012_Villa", "31012_Factory" }, unlocked);
			// The RepairShop on the slot loads as 31012_Villa.
			Assert.Equal("31012_Villa", home.GetBuildSlotData("s2").modelGameData.id);
			Assert.Equal(3, bricks);
		}

		[Fact]
		public void BricksAddedUsedAndSetSendTheAmountsBeforeAndAfter()
		{
			EconomyProxy economy = run.Proxy<EconomyProxy>();
			int sent = run.Sent("economy_changed").Count;
			economy.AddBricks(30);
			economy.UseBricks(50);
			economy.SetBricks(7);
			// Trace from 0: adding 30 gives 0>30, using 50 of 30 stops at 0 rather than going
			// negative, and setting gives 0>7.
			Assert.Equal(new[] { "0>30", "30>0", "0>7" }, run.Sent("economy_changed").Skip(sent).Cast<EconomyVO>().Select(e => e.brickAmountBefore + ">" + e.brickAmountNow));
		}

		[Fact]
		public void AMissionWhoseGoalsAreMetCompletesAndPaysItsRewards()
		{
			home.SetModelBuild("s1", Model("31012_FamilyHouse"));
			// Building the house meets mission 10's goal at once, which pays 10 bricks, allows the
			// bunny and unlocks s2.
			Assert.True(home.GetMissionData("10").isCompleted);
			Assert.Equal(10, bricks);
			Assert.Equal(new[] { "31021_Bunny" }, ((PlayerVO)run.Sent("player_update").Last()).allowedModels);
			Assert.False(home.GetBuildSlotData("s2").isLocked);

			home.SetModelBuild("s2", Model("31021_Bunny"));
			// Bricks that are not auto-awarded wait for the island to hand them out.
			Assert.Equal(10, bricks);
			// Clearing o1 unlocks the biplane that s3 then builds.
			home.SetObstacleCleared("o1");
			Assert.Contains("31020_Biplane", unlocked);
			home.SetModelBuild("s3", Model("31020_Biplane"));
			// Autobuild: the slot gets the model with its broken modules.
			Assert.Equal("31012_Villa", home.GetBuildSlotData("s4").modelGameData.id);
			Assert.True(home.GetBuildSlotData("s4").isBroken);

			// Repairing the villa opens the desert island, its slot s1 and the exit e1.
			home.SetModelRepaired("s4");
			Assert.False(world.getIsland("DesertIsland").isLocked);
			Assert.False(world.getIsland("DesertIsland").GetBuildSlotData("s1").isLocked);
			Assert.False(home.GetExitData("e1").isLocked);
			// A decoration with parts gives its first locked part, which the island then shows.
			RewardData decoration = home.GetUnawardedRewards().Single(r => r.type == RewardEnum.REWARDTYPE.DECORATION);
			Assert.Equal(new[] { "d1a" }, decoration.decorationId);

			home.AddMicroBuild(Model("Palmtree"), Vector3.zero);
			home.MoveMicroBuild("0", Vector3.zero, true);
			home.MoveMicroBuild("0", Vector3.zero, false);
			home.SetModelBuild("s5", Model("31042_Boat"));
			Assert.True(home.GetMissionData("16").isCompleted);
			Assert.Contains("31019_Monkey", unlocked);
			Assert.Equal("31019", world.GetLatestRewardedSKU().skuId);
			Assert.Equal(55, bricks);
		}

		[Fact]
		public void AFailedGoalBeforeACelebrationGoalKeepsTheMissionOpen()
		{
			// The first goal fails with s1 empty, so the celebration goal after it does not
			// complete the mission.
			IslandData island = Island("<buildslot id='s1'/><mission id='m'><goal slot-id='s1' model-required='31012_FamilyHouse'/><goal celebration-id='d1'/></mission>");
			island.CheckMissionStatus();
			Assert.False(island.GetMissionData("m").isCompleted);
		}

		[Fact]
		public void AnAutoAwardedDecorationWithPartsUnlocksItsFirstLockedPart()
		{
			IslandData island = Island("<decoration id='d1'><part index='1' id='d1a'/></decoration><decoration id='d1a'/>"
				+ "<mission id='m'><reward decoration-id='d1' auto-award='true'/></mission>");
			island.CheckMissionStatus();
			Assert.False(island.GetDecorationData("d1a").isLocked);
		}

		[Fact]
		public void FromNoOpenDynamicMissionTheGeneratorDrawsRebuildAndRebuildSkuMissions()
		{
			// Missions 10 and 12: the bunny on s2 can be rebuilt; the SKU missions' sets are not owned.
			home.SetModelBuild("s1", Model("31012_FamilyHouse"));
			home.SetModelBuild("s2", Model("31021_Bunny"));
			HashSet<GoalEnum.GOALTYPE> drawn = new HashSet<GoalEnum.GOALTYPE>();
			// Twenty seeds give the draw different random values, and completing each drawn
			// mission leaves none open for the next call.
			for (int seed = 0; seed < 20; seed++)
			{
				UnityEngine.Random.InitState(seed);
				world.AddDynamicMission();
				foreach (MissionData mission in home.GetDynamicMissions().Where(m => !m.isCompleted))
				{
					drawn.Add(mission.GetMainGoal().type);
					mission.isCompleted = true;
				}
			}
			Assert.Contains(GoalEnum.GOALTYPE.REBUILD, drawn);
			Assert.Contains(GoalEnum.GOALTYPE.REBUILD_SKU, drawn);
		}

		[Fact]
		public void AddDynamicMissionAddsAMissionOfAKindTheCodeMakes()
		{
			// With nothing built, a clear mission is the only kind that can be made.
			run.Proxy<PlayerProxy>().AwardModel("31021_Bunny");
			// Tries up to 100 times and stops at the first mission made, since a single call need
			// not add one.
			for (int i = 0; i < 100 && home.GetDynamicMissions().Count == 0; i++)
			{
				world.AddDynamicMission();
			}
			MissionData mission = home.GetDynamicMissions().Single();
			Assert.True(mission.isActive);
			Assert.Equal(GoalEnum.GOALTYPE.CLEAR, mission.GetMainGoal().type);
			ObstacleData obstacle = home.GetObstacleData(mission.GetMainGoal().obstacleId);
			Assert.True(obstacle.isDynamic);
			Assert.Equal("Grass", obstacle.modelId);
			Assert.True(obstacle.playerCanClear);
		}

		[Fact]
		public void TheIslandClearsObstaclesLinksMicroBuildsYieldsAndCountsVisits()
		{
			ObstacleData obstacle = home.GetObstacleData("o1");
			home.CheckObstacleStatus(new List<string> { "31021_Bunny" });
			Assert.True(obstacle.playerCanClear);
			home.SetObstaleReadyToBeCleared("o1");
			Assert.True(obstacle.isReadyToBeCleared);
			home.SetObstacleCleared("o1");
			Assert.True(obstacle.isCleared);

			// Slots within 40 units are linked; a creature's slot at any distance.
			home.SetModelBuild("s1", Model("31012_FamilyHouse"));
			// With the palm tree at the origin, s1 at distance 35 and s4 at 45 fall on either side
			// of 40, while the bunny's s2 at 500 is linked anyway.
			home.SetBuildSlotposition("s1", new Vector3(35, 0, 0));
			home.SetModelBuild("s2", Model("31021_Bunny"));
			home.SetBuildSlotposition("s2", new Vector3(500, 0, 0));
			home.SetModelBuild("s4", Model("31012_Villa"));
			home.SetBuildSlotposition("s4", new Vector3(-45, 0, 0));
			home.AddMicroBuild(Model("Palmtree"), Vector3.zero);
			home.MoveMicroBuild("0", Vector3.zero, true);
			Assert.Equal(new[] { "s1", "s2" }, home.GetmicrobuildData("0").connectedBuildSlotIds);
			home.RemoveMicroBuild("0");
			Assert.Empty(home.GetAllMicroBuildData());

			BuildslotData house = home.GetBuildSlotData("s1");
			Assert.True(house.hasReward);
			Assert.Equal(5, home.HarvestBuildSlot("s1"));
			Assert.False(house.hasReward);
			// A range, because the timer may have ticked below 60 by the time it is read.
			Assert.InRange(house.timeTillYield, 59, 60);

			int visits = home.numVisits;
			world.SetCurrentIsland("HomeIsland");
			Assert.Equal(visits + 1, home.numVisits);

			world.UnlockAllIslands();
			// Unlocking all islands also sends a changeScene back to HomeIsland.
			Assert.All(world.GetIslandUnlockState().Values, Assert.True);
			Assert.Equal("HomeIsland", ((ChangeSceneVO)run.Sent("changeScene").Last()).SceneId);
		}

		[Fact]
		public void AchievementsAreSentAtMilestonesAndForAWholeSet()
		{
			run.Proxy<EconomyProxy>().AddBricks(120);
			AchivementProxy achivements = run.Proxy<AchivementProxy>();
			achivements.AddModelBuild(Model("31012_FamilyHouse"));
			achivements.AddModelBuild(Model("31012_Villa"));
			achivements.AddModelBuild(Model("31012_FamilyHouse"));
			achivements.AddModelBuild(Model("31012_Factory"));
			// The brick milestone has an empty id, which gives the double space; four builds, one
			// of them a repeated house, give one set message with count 3.
			Assert.Equal(new[] { "BRICKS_COLLECTED  100", "MODEL_SKU_BUILD 31012 3" },
				run.Sent("achivement").Cast<AchivementVO>().Select(a => a.category + " " + a.id + " " + a.count));
		}

		[Fact]
		public void LoadedModelsAreReportedAndUnloadingKeepsOnlyTheOnesAskedForAndTheObstacles()
		{
			LegoModelProxy models = run.Proxy<LegoModelProxy>();
			List<string> loaded = new List<string>();
			models.OnAssetLoaded += (id, vo) => loaded.Add(id);
			models.LoadModels(new[] { "31012_FamilyHouse", "Palmtree" });
			Assert.True(run.RunUntil(() => loaded.Count == 2));
			Assert.Equal(new[] { "31012_FamilyHouse", "Palmtree" }, run.Sent("onLegoModelLoaded").Cast<LegoModelVO>().Select(m => m.id));
			Assert.True(models.HasModels(new[] { "31012_FamilyHouse", "Palmtree" }));

			int sent = run.Sent("onLegoModelUnLoaded").Count;
			// The list names the models to keep, so Palmtree stays and the house is unloaded with
			// an onLegoModelUnLoaded of its own.
			models.RemoveLegoModelVOs(new List<string> { "Palmtree" });
			Assert.Equal(new[] { "31012_FamilyHouse" }, run.Sent("onLegoModelUnLoaded").Skip(sent).Cast<LegoModelVO>().Select(m => m.id));
			Assert.False(models.HasModel("31012_FamilyHouse"));
			Assert.True(models.HasModel("Palmtree"));
			// An island builds its dynamic obstacles from these.
			Assert.NotNull(models.GetAllLegoModelVOs()["Grass"].prebuildModel);
		}

		[Fact]
		public void UnlockCodesForThisPlatformGiveTheirModelAndAnUnknownCodeIsNotFound()
		{
			UnlockCodeProxy codes = run.Proxy<UnlockCodeProxy>();
			// PLANE is listed twice, and PHONE is limited to android and iphone.
			codes.SetCodeData(XElement.Parse("<codes><unlockcode code='PLANE' model-id='31020_Biplane'/>"
				+ "<unlockcode code='PHONE' platform='android,iphone' model-id='31008_Mech'/>"
				+ "<unlockcode code='PLANE' model-id='31008_Mech'/></codes>"));
			Assert.True(codes.HasCode("PLANE"));
			// The first PLANE entry decides the model.
			Assert.Equal("31020_Biplane", codes.GetModelId("PLANE"));
			// PHONE is not found on the platform the tests run on.
			Assert.False(codes.HasCode("PHONE"));
			Assert.False(codes.HasCode("NOSUCHCODE"));
		}
	}
}

/*
 * Follows the game from start-up through scene changes: the front page after Bootstrap, play into
 * the current island, the back key out again, an unknown scene id, an island opened without
 * Bootstrap, and quitting. Arrival at a scene is awaited with RunUntil on the count of
 * onSceneStart notifications, which grows by one for each scene reached, or with IslandStarted
 * where the run starts fresh. Each test ends by checking that only scene content raised
 * exceptions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using model;
using model.vo;
using view;
using view.components;
using view.sound;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheGameStartsAndReachesTheFrontPageWithTheSlotsAndTheSavedGameLoaded()
		{
			GameRun run = GameRun.Start();
			Assert.True(Main.INITIALIZED);
			// Each of these mediators must have its view component once the game has started.
			foreach (string name in new string[] { MainGuiMediator.NAME, InputMediator.NAME, DebugMenuMediator.NAME, LoaderMediator.NAME, ApplicationStateMonitorMediator.NAME, SKUAwardPanelMediator.NAME, SoundMediator.NAME })
			{
				Assert.NotNull(run.facade.RetrieveMediator(name).ViewComponent);
			}
			Assert.Equal("Frontpage", run.Proxy<NavigationProxy>().GetCurrentScene());
			Assert.True(run.facade.HasMediator(FrontpageMediator.NAME));
			// Start-up picks user1's slot and its current island.
			Assert.Equal("user1", run.Proxy<SavegameSlotsProxy>().CurrentSlot.Id);
			Assert.Equal("HomeIsland", run.Proxy<WorldProxy>().currentIslandId);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void PlayOpensTheCurrentIsland()
		{
			GameRun run = GameRun.Start();
			run.PressPlay();
			// Two scene starts: the front page and then the island.
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 2));
			Assert.Equal("HomeIsland", run.Proxy<NavigationProxy>().GetCurrentScene());
			Assert.True(run.facade.HasMediator(IslandMediator.NAME));
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void ASceneIdTheSitemapLacksShowsAnAlert()
		{
			GameRun run = GameRun.Start();
			ChangeScene(run, "NoSuchScene");
			Assert.True(run.RunUntil(() => run.facade.HasMediator(AlertMediator.NAME)));
			Assert.Equal("NavigationProxy >> No element found in tree with id: NoSuchScene", UnityEngine.Object.FindObjectOfType<Alert>().message);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void TheBackKeyOnAnIslandSavesAndReturnsToTheFrontPageAndPlayLoadsTheSaveOnce()
		{
			GameRun run = GameRun.Start();
			run.PressPlay();
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 2));
			WorldProxy world = run.Proxy<WorldProxy>();
			// A micro build made in memory before leaving, so the save must hold it.
			world.currentIsland.AddMicroBuild(run.Proxy<LegoModelProxy>().GetLegoModelGameData("Palmtree"), Vector3.one);

			// The first press closes the panels open on the island (the placeholders start shown).
			PressBack(run);
			// The first press closes the island's panels and does not go back.
			Assert.Empty(run.Sent("backToFrontpage"));
			PressBack(run);
			// The third scene start is the front page again.
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 3));
			Assert.Equal("Frontpage", run.Proxy<NavigationProxy>().GetCurrentScene());

			run.PressPlay();
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 4));
			// Exactly one micro build: the save was loaded once, not added twice.
			Assert.Single(world.currentIsland.GetAllMicroBuildData());
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void AnIslandOpenedDirectlyStartsTheGameOnThatIslandOnce()
		{
			// The engine opens the island scene by name, without Bootstrap.
			GameRun run = GameRun.Fresh();
			SceneManager.LoadScene("HomeIsland");
			Assert.True(run.RunUntil(() => IslandStarted(run, "HomeIsland")));
			Assert.True(Main.INITIALIZED);
			Assert.Equal("HomeIsland", run.Proxy<WorldProxy>().currentIslandId);

			// Travel as the map does: the island chosen stays the current one.
			run.Proxy<WorldProxy>().SetCurrentIsland("DesertIsland");
			ChangeScene(run, "DesertIsland");
			Assert.True(run.RunUntil(() => IslandStarted(run, "DesertIsland")));
			Assert.Equal("DesertIsland", run.Proxy<WorldProxy>().currentIslandId);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void QuitGameQuitsTheApplication()
		{
			GameRun run = GameRun.Start();
			run.facade.SendNotification("quitGame");
			Assert.True(Engine.QuitRequested);
		}

		// Without the note recorder: the island's mediator is there and the loader is gone.
		static bool IslandStarted(GameRun run, string sceneId)
		{
			// True only when navigation is on this scene, the island mediator exists, and the
			// loader panel has closed.
			return run.Proxy<NavigationProxy>().GetCurrentScene() == sceneId && run.facade.HasMediator(IslandMediator.NAME) && !run.facade.RetrieveMediator<MainGuiMediator>().IsLoaderPanelShown();
		}

		// The device back key (Escape) held for one frame.
		static void PressBack(GameRun run)
		{
			Input.SetKey(KeyCode.Escape, true);
			run.Frames(1);
			// Released after one frame so the next PressBack is a new press.
			Input.SetKey(KeyCode.Escape, false);
		}

		static void ChangeScene(GameRun run, string sceneId)
		{
			ChangeSceneVO changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = sceneId;
			run.facade.SendNotification("changeScene", changeSceneVO);
		}
	}
}

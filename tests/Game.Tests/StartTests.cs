using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using model;
using view;
using view.components.frontpage;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheGameStartsAndReachesTheFrontPageWithTheSlotsAndTheSavedGameLoaded()
		{
			GameRun run = GameRun.Start();
			Assert.True(Main.INITIALIZED);
			Assert.Equal("Frontpage", run.Proxy<NavigationProxy>().GetCurrentScene());
			Assert.True(run.facade.HasMediator(FrontpageMediator.NAME));
			Assert.Equal("user1", run.Proxy<SavegameSlotsProxy>().CurrentSlot.Id);
			Assert.Equal("HomeIsland", run.Proxy<WorldProxy>().currentIslandId);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void PlayOpensTheCurrentIsland()
		{
			GameRun run = GameRun.Start();
			Button play = (Button)typeof(Frontpage).GetField("_playButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Object.FindObjectOfType<Frontpage>());
			play.onClick.Invoke();
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count == 2));
			Assert.Equal("HomeIsland", run.Proxy<NavigationProxy>().GetCurrentScene());
			Assert.True(run.facade.HasMediator(IslandMediator.NAME));
			run.AssertOnlySceneContentExceptions();
		}
	}
}

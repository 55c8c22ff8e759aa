/*
 * Plays the game's shell through GameRun: user slots on the front page, the back key, music and
 * sound groups, touch input routing, pausing on app pause, alerts, the intro and the debug menu.
 * Templates adds scene content some tests need while each scene is placed, and Tap presses a
 * button by sending OnClick to the UIButton at a given index under a named object. Touches and
 * Finger feed touches one frame at a time, and Inputs reads back the types of the input
 * notifications sent. Each test starts its own run and checks proxies, notifications recorded by
 * run.Sent and files under run.dataPath.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using model;
using model.vo;
using view;
using view.components;
using view.components.gui;
using view.components.gui.debug;
using view.components.gui.users;
using view.components.intro;
using view.components.sound;

namespace Game.Tests
{
	public class ShellTests
	{
		// Scene content beyond IslandScene (which holds the debug menu's button template): the
		// users panel's slot template (brick, choose, delete) and the debug menu's manager and unlocker.
		static void Templates(string scene, GameObject root)
		{
			// The island scene content is placed first for every scene; the extras below are added
			// on top.
			IslandScene.Place(scene, root);
			if (scene == "Frontpage")
			{
				// The true argument also finds the panel while it is inactive.
				UsersPanel panel = root.GetComponentInChildren<UsersPanel>(true);
				GameObject slot = GameRun.Child("slotTemplate", panel.transform);
				// Children are added as brick, choose, delete, so under a slot button index 0 is
				// choose and index 1 is delete.
				GameRun.Child("brick", slot.transform).AddComponent<UISprite>();
				GameRun.Child("choose", slot.transform).AddComponent<UIButton>();
				GameRun.Child("delete", slot.transform).AddComponent<UIButton>();
				// Sets the panel's private template field so slots are built from this object.
				GameRun.Set(panel, "_slotTemplate", slot);
			}
			if (scene == "Bootstrap")
			{
				GameObject manager = GameRun.Child("DebugMenuManager", root.transform);
				// The manager's menu is the debug menu under the Bootstrap root, found even while
				// inactive, and its unlocker sits on the same object.
				GameRun.Set(manager.AddComponent<DebugMenuManager>(), "_menu", root.GetComponentInChildren<DebugMenu>(true));
				GameRun.Set(manager.GetComponent<DebugMenuManager>(), "_debugUnlocker", manager.AddComponent<DebugUnlocker>());
			}
		}

		static void Tap(string name, int button = 0)
		{
			// Includes inactive buttons, so the index counts hidden ones too.
			GameObject.Find(name).GetComponentsInChildren<UIButton>(true)[button].SendMessage("OnClick");
		}

		[Fact]
		public void ChoosingAnotherUserSavesTheCurrentOneAndLoadsTheChosenGame()
		{
			GameRun run = GameRun.Start(placing: Templates);
			SavegameSlotsProxy slots = run.Proxy<SavegameSlotsProxy>();
			EconomyProxy economy = run.Proxy<EconomyProxy>();
			// User slots are named slot_ plus the slot id; user2's brick sprite and colour are
			// checked before any switch.
			UISprite brick = GameObject.Find("slot_user2").GetComponentInChildren<UISprite>();
			Assert.Equal("user_brick_blue", brick.spriteName);
			Assert.Equal(new Color(0, 85 / 255f, 191 / 255f), brick.color);
			int start = economy.currentBricks;
			// These 50 bricks belong to user1's game in memory.
			economy.AddBricks(50);

			// The current user is greyed out: choosing it again does nothing.
			Tap("slot_user1");
			Assert.Empty(run.Sent("switchUser"));

			// Switching sends switchUser with user2's entry, records user2 in PlayerPrefs, and
			// loads user2's game, whose bricks are back at start.
			Tap("slot_user2");
			run.Frames(1);
			Assert.Equal(new object[] { slots.GetEntries()[1] }, run.Sent("switchUser"));
			Assert.Equal("user2", PlayerPrefs.GetString("currentUser"));
			Assert.Equal(start, economy.currentBricks);
			// The newly current user's choose button is disabled, as user1's was.
			Assert.False(GameObject.Find("slot_user2").GetComponentInChildren<UIButton>().isEnabled);

			// Switching back loads user1's saved game with the 50 extra bricks.
			Tap("slot_user1");
			Assert.Equal(start + 50, economy.currentBricks);
			Assert.Equal("user1", slots.CurrentSlot.Id);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void DeletingAGameStartsThatUserOver()
		{
			GameRun run = GameRun.Start(placing: Templates);
			EconomyProxy economy = run.Proxy<EconomyProxy>();
			int start = economy.currentBricks;

			// The current user's game is still the one in memory, so it starts over at once.
			economy.AddBricks(50);
			// Index 1 is the delete button; deleting the current user resets the economy at once.
			Tap("slot_user1", 1);
			Assert.Equal(start, economy.currentBricks);

			economy.AddBricks(50);
			Tap("slot_user2");
			run.Frames(1);
			// Switching away from user1 saved its game into this folder.
			string saved = Path.Combine(run.dataPath, "GameState", "user1");
			Assert.True(Directory.Exists(saved));
			// Deleting a user that is not current removes its saved folder after one frame.
			Tap("slot_user1", 1);
			run.Frames(1);
			Assert.False(Directory.Exists(saved));
			// With nothing saved, user1's delete button is hidden.
			Assert.False(GameObject.Find("slot_user1").GetComponentsInChildren<UIButton>(true)[1].gameObject.activeSelf);
			Tap("slot_user1");
			// user1 is loaded from scratch, so the 50 bricks added before the switch are gone.
			Assert.Equal(start, economy.currentBricks);
		}

		[Fact]
		public void TheBackKeyQuitsOnlyWhileTheUsersPanelIsClosedAndLeavingRemovesThePanelMediator()
		{
			GameRun run = GameRun.Start(placing: Templates);
			UsersPanel panel = Object.FindObjectOfType<UsersPanel>();
			// Opens the users panel through its private button field.
			GameRun.Get<Button>(panel, "_openButton").onClick.Invoke();
			Input.SetKey(KeyCode.Escape, true);
			run.Frames(1);
			// With the panel open, Escape is sent as deviceBack once and does not quit.
			Assert.Single(run.Sent("deviceBack"));
			Assert.False(Engine.QuitRequested);

			panel.Hide();
			// Escape is set off and on again before the next frame while the panel is hidden.
			Input.SetKey(KeyCode.Escape, false);
			Input.SetKey(KeyCode.Escape, true);
			run.Frames(1);
			Assert.True(Engine.QuitRequested);

			// Leaving the front page for the island removes the users panel's mediator.
			run.Opens(run.PressPlay);
			Assert.False(run.facade.HasMediator(UsersPanelMediator.NAME));
			run.AssertOnlySceneContentExceptions();
		}

		static AudioSource Playing(string id)
		{
			// Returns the first source on the sound manager that is playing the clip with this
			// name, or null.
			return SoundManager.instance.GetComponents<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == id);
		}

		[Fact]
		public void TheTitleMusicGivesWayToTheIslandsMusicAndAmbience()
		{
			GameRun run = GameRun.Start();
			// The title music is playing as a loop at start-up.
			Assert.True(Playing("build_loop").loop);

			run.Opens(run.PressPlay);
			// After 70 frames on the island the title loop has stopped and the island music plays
			// at full volume.
			run.Frames(70);
			Assert.Null(Playing("build_loop"));
			Assert.Equal(1f, Playing("HomeIsland_music").volume);
			// The island's overview mode sets the ambience.
			Assert.Equal(0.5f, Playing("HomeIsland_ambience").volume);

			// An empty id with a group id stops the whole ambience group.
			SoundVO stop = new SoundVO(string.Empty);
			stop.groupId = "ambience";
			run.facade.SendNotification("StopSound", stop);
			Assert.Null(Playing("HomeIsland_ambience"));
			// A sound is also stopped by its own id.
			run.facade.SendNotification("StopSound", new SoundVO("HomeIsland_music"));
			Assert.Null(Playing("HomeIsland_music"));
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void TheSoundManagerKeepsItsClipsByIdAndGroup()
		{
			GameRun run = GameRun.Start();
			SoundManager sounds = SoundManager.instance;
			// Not playing at once; the source starts within 16 frames.
			AudioSource later = sounds.PlaySoundDelayed(SoundNames.FX_CLICK, 0.5f);
			Assert.False(later.isPlaying);
			run.Frames(16);
			Assert.True(later.isPlaying);

			// Registers the clip under the id tune in the music group.
			sounds.AddSound("tune", Resources.Load<AudioClip>("Sound/build_success"), "music");
			Assert.True(sounds.HasSound("tune"));
			AudioSource tune = sounds.PlayLoop("tune");
			// Asking for a loop that already plays returns the same source, not a second one.
			Assert.Same(tune, sounds.PlayLoop("tune"));
			AudioSource click = sounds.PlayLoop(SoundNames.FX_CLICK);
			// Stopping the default group stops the click but leaves tune, which is in the music
			// group.
			sounds.StopSounds(SoundManager.DEFAULT_GROUP);
			Assert.False(click.isPlaying);
			Assert.True(tune.isPlaying);
			// Unloading forgets the id and also stops its source.
			sounds.UnloadSound("tune");
			Assert.False(sounds.HasSound("tune"));
			Assert.False(tune.isPlaying);

			// A sound that is nowhere still gives a source to set.
			Assert.NotNull(sounds.PlaySound("no_such_sound"));
		}

		static void Touches(GameRun run, params Touch[] touches)
		{
			// Each call sets the touch state for exactly one frame.
			Input.SetTouches(touches);
			run.Frames(1);
		}

		static Touch Finger(int id, float x, TouchPhase phase)
		{
			Touch t = new Touch();
			t.fingerId = id;
			// Only x varies, so deltas and finger spacing are horizontal.
			t.position = new Vector2(x, 100);
			t.phase = phase;
			return t;
		}

		static InputVO.INPUT_TYPE[] Inputs(GameRun run)
		{
			return run.Sent("input").Select(b => ((InputVO)b).type).ToArray();
		}

		[Fact]
		public void APressThatMissesTheGuiIsSentAsInputAndOneOnTheGuiIsNot()
		{
			GameRun run = GameRun.Start();
			// The press is reported to the fall-through object, meaning it reached no GUI widget,
			// so touches are sent as input.
			UICamera.fallThrough.SendMessage("OnPress", true);
			Touches(run, Finger(0, 100, TouchPhase.Began));
			Touches(run, Finger(0, 150, TouchPhase.Moved));
			Touches(run, Finger(0, 150, TouchPhase.Ended));
			// Began gives DOWN, Moved gives DRAG, and Ended gives one more DRAG marked as the
			// release.
			Assert.Equal(new[] { InputVO.INPUT_TYPE.DOWN, InputVO.INPUT_TYPE.DRAG, InputVO.INPUT_TYPE.DRAG }, Inputs(run));
			InputVO drag = (InputVO)run.Sent("input")[1];
			// The finger moved from x 100 to 150, so the drag delta is 50 across and 0 up.
			Assert.Equal(new Vector2(50, 0), drag.delta);
			Assert.True(((InputVO)run.Sent("input")[2]).onUp);

			// A release clears the fall-through at the end of its frame.
			UICamera.fallThrough.SendMessage("OnPress", false);
			// After the release and one frame, a new press and release send nothing, so the count
			// stays at 3.
			run.Frames(1);
			Touches(run, Finger(0, 100, TouchPhase.Began));
			Touches(run, Finger(0, 100, TouchPhase.Ended));
			Assert.Equal(3, run.Sent("input").Count);
		}

		[Fact]
		public void AReleaseIsAClickAStillPressAHoldAndTwoFingersApartAZoomAlsoOverTheGui()
		{
			GameRun run = GameRun.Start();
			UICamera.fallThrough.SendMessage("OnPress", true);
			Touches(run, Finger(0, 100, TouchPhase.Began));
			Touches(run, Finger(0, 100, TouchPhase.Ended));
			Touches(run, Finger(0, 100, TouchPhase.Began));
			// Holding still for 16 frames gives HOLD; Distinct folds repeats into the order DOWN,
			// CLICK, HOLD.
			run.Frames(16);
			Assert.Equal(new[] { InputVO.INPUT_TYPE.DOWN, InputVO.INPUT_TYPE.CLICK, InputVO.INPUT_TYPE.HOLD }, Inputs(run).Distinct());
			Touches(run, Finger(0, 100, TouchPhase.Ended));

			UICamera.fallThrough.SendMessage("OnPress", false);
			run.Frames(1);
			// Forgets earlier notifications so only the zoom is counted.
			run.notes.Clear();
			// With the fall-through cleared, two fingers still zoom: they start 100 apart and move
			// out to 140 apart, giving one ZOOM with zoomDelta 1.5.
			Touches(run, Finger(0, 100, TouchPhase.Began), Finger(1, 200, TouchPhase.Began));
			Touches(run, Finger(0, 80, TouchPhase.Moved), Finger(1, 220, TouchPhase.Moved));
			Assert.Equal(new[] { InputVO.INPUT_TYPE.ZOOM }, Inputs(run));
			Assert.Equal(1.5f, ((InputVO)run.Sent("input")[0]).zoomDelta);
		}

		[Fact]
		public void TheGameIsSavedWhenTheAppIsPaused()
		{
			GameRun run = GameRun.Start();
			// The current user's save file.
			string saved = Path.Combine(run.dataPath, "GameState", "user1", "GameState");
			// Resuming writes nothing.
			Engine.Pause(false);
			Assert.False(File.Exists(saved));
			run.Proxy<EconomyProxy>().AddBricks(50);
			// Pausing writes the save, which holds the current brick count as the bricks
			// attribute.
			Engine.Pause(true);
			Assert.Contains("bricks=\"" + run.Proxy<EconomyProxy>().currentBricks + "\"", File.ReadAllText(saved));
		}

		[Fact]
		public void AnAlertShowsItsMessageAndItsMediatorGoesWhenItCloses()
		{
			GameRun run = GameRun.Start();
			// An id the sitemap lacks leads to an alert.
			run.facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "nowhere" });
			// RunUntil runs frames until the check holds and reports whether it did.
			Assert.True(run.RunUntil(() => Object.FindObjectOfType<Alert>() != null));
			Alert alert = Object.FindObjectOfType<Alert>();
			Assert.Equal("NavigationProxy >> No element found in tree with id: nowhere", alert.message);
			Assert.True(run.facade.HasMediator(AlertMediator.NAME));
			// Closing the alert removes its mediator at once.
			alert.Close();
			Assert.False(run.facade.HasMediator(AlertMediator.NAME));
		}

		[Fact]
		public void TheIntroLoadsAndItsNextButtonOpensAbout()
		{
			GameRun run = GameRun.Start();
			// The about scene id opens the intro, whose mediator is then registered.
			run.Opens(() => run.facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "about" }));
			Assert.True(run.facade.HasMediator(IntroMediator.NAME));

			// Sphere2 is pressed through a raycast, which hits nothing in the stand-in engine.
			Intro intro = Object.FindObjectOfType<Intro>();
			// Calls the intro's private next handler directly; it sends changeScene for about.
			GameRun.Get<Intro.EventHandler>(intro, "OnNextButtonClicked")();
			Assert.Equal("about", ((ChangeSceneVO)run.Sent("changeScene").Last()).SceneId);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void TheUnlockerShowsAndHidesTheDebugMenuWhoseButtonsSendTheirNotifications()
		{
			GameRun run = GameRun.Start(placing: Templates);
			DebugUnlocker unlocker = Object.FindObjectOfType<DebugUnlocker>();
			// The debug menu under the main GUI starts hidden.
			GameObject menu = MainGui.instance.GetComponentInChildren<DebugMenu>(true).gameObject;
			Assert.False(menu.activeSelf);
			unlocker.IsActive = true;
			Assert.True(menu.activeSelf);

			// Off the islands only quitting is offered.
			Tap("button_debugAddBricks");
			// Off the islands the add-bricks button sends nothing.
			Assert.Empty(run.Sent("debugAddBricks"));
			Tap("button_quitGame");
			Assert.Single(run.Sent("quitGame"));
			Assert.True(Engine.QuitRequested);

			unlocker.Close();
			Assert.False(menu.activeSelf);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void TheDebugButtonsOnAnIslandDoTheirWork()
		{
			GameRun run = GameRun.Start(placing: Templates);
			// Unlocked before play so the menu is active on the island.
			Object.FindObjectOfType<DebugUnlocker>().IsActive = true;
			run.Opens(run.PressPlay);
			WorldProxy world = run.Proxy<WorldProxy>();
			EconomyProxy economy = run.Proxy<EconomyProxy>();
			int bricks = economy.currentBricks;
			Tap("button_debugAddBricks");
			// Each press adds 100 bricks.
			Assert.Equal(bricks + 100, economy.currentBricks);

			Tap("button_debugAwardAllModels");
			// Both sides are sorted, so only the set of ids is compared.
			Assert.Equal(run.Proxy<LegoModelProxy>().GetAllLegoModelGameData().Keys.OrderBy(k => k), run.Proxy<PlayerProxy>().GetUnlockedModelIds().OrderBy(k => k));

			// Its button is greyed out in the island's overview mode, which only its slots leave.
			run.Opens(() => run.facade.SendNotification("debugCompleteCurrentMission"));
			run.Opens(() => run.facade.SendNotification("debugCompleteCurrentMission"));
			Assert.True(world.currentIsland.GetMissionData("12").isCompleted);

			// Its type is drawn at random; this seed draws a micro build mission at the bunny, which
			// is on the only slot that no mission asks for.
			int dynamic = world.currentIsland.GetDynamicMissions().Count;
			// A fixed seed makes the random mission type the same on every run.
			Random.InitState(1);
			Tap("button_debugAddDynamicMission");
			Assert.Equal(dynamic + 1, world.currentIsland.GetDynamicMissions().Count);

			// Unlocking all islands goes through a scene change too.
			run.Opens(() => Tap("button_debugUnlockAllIslands"));
			Assert.All(world.GetAllIslandData(), i => Assert.False(i.isLocked));

			run.Opens(() => Tap("button_debugWorstCaseScenario"));
			// The worst case puts this model on slot s1 of the current island.
			Assert.Equal("31008_Mech", world.currentIsland.GetBuildSlotData("s1").modelGameData.id);
			run.AssertOnlySceneContentExceptions();
		}
	}
}

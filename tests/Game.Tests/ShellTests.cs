using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using model;
using model.vo;
using view;
using view.components;
using view.components.frontpage;
using view.components.gui;
using view.components.gui.debug;
using view.components.gui.users;
using view.components.intro;
using view.components.sound;

namespace Game.Tests
{
	public class ShellTests
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

		static void SetField(object o, string field, object value)
		{
			o.GetType().GetField(field, Private).SetValue(o, value);
		}

		static T GetField<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, Private).GetValue(o);
		}

		static GameObject Child(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go;
		}

		// Scene content: the users panel's slot template (brick, choose, delete) and the debug
		// menu's button template (label, button) with the menu's manager and unlocker.
		static void Templates(string scene, GameObject root)
		{
			if (scene == "Frontpage")
			{
				UsersPanel panel = root.GetComponentInChildren<UsersPanel>(true);
				GameObject slot = Child("slotTemplate", panel.gameObject);
				Child("brick", slot).AddComponent<UISprite>();
				Child("choose", slot).AddComponent<UIButton>();
				Child("delete", slot).AddComponent<UIButton>();
				SetField(panel, "_slotTemplate", slot);
			}
			if (scene == "Bootstrap")
			{
				DebugMenu menu = root.GetComponentInChildren<DebugMenu>(true);
				GameObject button = Child("buttonTemplate", root);
				Child("label", button).AddComponent<UILabel>();
				Child("button", button).AddComponent<UIButton>();
				SetField(menu, "_button", button);
				GameObject manager = Child("DebugMenuManager", root);
				SetField(manager.AddComponent<DebugMenuManager>(), "_menu", menu);
				SetField(manager.GetComponent<DebugMenuManager>(), "_debugUnlocker", manager.AddComponent<DebugUnlocker>());
			}
		}

		static void Tap(string name, int button = 0)
		{
			GameObject.Find(name).GetComponentsInChildren<UIButton>(true)[button].SendMessage("OnClick");
		}

		// Runs until the scene that the action opens has started.
		static void Opens(GameRun run, System.Action action)
		{
			int started = run.Sent("onSceneStart").Count;
			action();
			Assert.True(run.RunUntil(() => run.Sent("onSceneStart").Count > started));
		}

		static void Play(GameRun run)
		{
			Opens(run, () => GetField<Button>(Object.FindObjectOfType<Frontpage>(), "_playButton").onClick.Invoke());
		}

		[Fact]
		public void ChoosingAnotherUserSavesTheCurrentOneAndLoadsTheChosenGame()
		{
			GameRun run = GameRun.Start(placing: Templates);
			SavegameSlotsProxy slots = run.Proxy<SavegameSlotsProxy>();
			EconomyProxy economy = run.Proxy<EconomyProxy>();
			UISprite brick = GameObject.Find("slot_user2").GetComponentInChildren<UISprite>();
			Assert.Equal("user_brick_blue", brick.spriteName);
			Assert.Equal(new Color(0, 85 / 255f, 191 / 255f), brick.color);
			int start = economy.currentBricks;
			economy.AddBricks(50);

			// The current user is greyed out: choosing it again does nothing.
			Tap("slot_user1");
			Assert.Empty(run.Sent("switchUser"));

			Tap("slot_user2");
			run.Frames(1);
			Assert.Equal(new object[] { slots.GetEntries()[1] }, run.Sent("switchUser"));
			Assert.Equal("user2", PlayerPrefs.GetString("currentUser"));
			Assert.Equal(start, economy.currentBricks);
			Assert.False(GameObject.Find("slot_user2").GetComponentInChildren<UIButton>().isEnabled);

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
			Tap("slot_user1", 1);
			Assert.Equal(start, economy.currentBricks);

			economy.AddBricks(50);
			Tap("slot_user2");
			run.Frames(1);
			string saved = Path.Combine(run.dataPath, "GameState", "user1");
			Assert.True(Directory.Exists(saved));
			Tap("slot_user1", 1);
			run.Frames(1);
			Assert.False(Directory.Exists(saved));
			Assert.False(GameObject.Find("slot_user1").GetComponentsInChildren<UIButton>(true)[1].gameObject.activeSelf);
			Tap("slot_user1");
			Assert.Equal(start, economy.currentBricks);
		}

		[Fact]
		public void TheBackKeyQuitsOnlyWhileTheUsersPanelIsClosedAndLeavingRemovesThePanelMediator()
		{
			GameRun run = GameRun.Start(placing: Templates);
			UsersPanel panel = Object.FindObjectOfType<UsersPanel>();
			GetField<Button>(panel, "_openButton").onClick.Invoke();
			Input.SetKey(KeyCode.Escape, true);
			run.Frames(1);
			Assert.Single(run.Sent("deviceBack"));
			Assert.False(Engine.QuitRequested);

			panel.Hide();
			Input.SetKey(KeyCode.Escape, false);
			Input.SetKey(KeyCode.Escape, true);
			run.Frames(1);
			Assert.True(Engine.QuitRequested);

			Play(run);
			Assert.False(run.facade.HasMediator(UsersPanelMediator.NAME));
			run.AssertOnlySceneContentExceptions();
		}

		static AudioSource Playing(string id)
		{
			return SoundManager.instance.GetComponents<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == id);
		}

		[Fact]
		public void TheTitleMusicGivesWayToTheIslandsMusicAndAmbience()
		{
			GameRun run = GameRun.Start();
			Assert.True(Playing("build_loop").loop);

			Play(run);
			run.Frames(70);
			Assert.Null(Playing("build_loop"));
			Assert.Equal(1f, Playing("HomeIsland_music").volume);
			// The island's overview mode sets the ambience.
			Assert.Equal(0.5f, Playing("HomeIsland_ambience").volume);

			SoundVO stop = new SoundVO(string.Empty);
			stop.groupId = "ambience";
			run.facade.SendNotification("StopSound", stop);
			Assert.Null(Playing("HomeIsland_ambience"));
			run.facade.SendNotification("StopSound", new SoundVO("HomeIsland_music"));
			Assert.Null(Playing("HomeIsland_music"));
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void TheSoundManagerKeepsItsClipsByIdAndGroup()
		{
			GameRun run = GameRun.Start();
			SoundManager sounds = SoundManager.instance;
			AudioSource later = sounds.PlaySoundDelayed(SoundNames.FX_CLICK, 0.5f);
			Assert.False(later.isPlaying);
			run.Frames(16);
			Assert.True(later.isPlaying);

			sounds.AddSound("tune", Resources.Load<AudioClip>("Sound/build_success"), "music");
			Assert.True(sounds.HasSound("tune"));
			AudioSource tune = sounds.PlayLoop("tune");
			Assert.Same(tune, sounds.PlayLoop("tune"));
			AudioSource click = sounds.PlayLoop(SoundNames.FX_CLICK);
			sounds.StopSounds(SoundManager.DEFAULT_GROUP);
			Assert.False(click.isPlaying);
			Assert.True(tune.isPlaying);
			sounds.UnloadSound("tune");
			Assert.False(sounds.HasSound("tune"));
			Assert.False(tune.isPlaying);

			// A sound that is nowhere still gives a source to set.
			Assert.NotNull(sounds.PlaySound("no_such_sound"));
		}

		static void Touches(GameRun run, params Touch[] touches)
		{
			Input.SetTouches(touches);
			run.Frames(1);
		}

		static Touch Finger(int id, float x, TouchPhase phase)
		{
			Touch t = new Touch();
			t.fingerId = id;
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
			UICamera.fallThrough.SendMessage("OnPress", true);
			Touches(run, Finger(0, 100, TouchPhase.Began));
			Touches(run, Finger(0, 150, TouchPhase.Moved));
			Touches(run, Finger(0, 150, TouchPhase.Ended));
			Assert.Equal(new[] { InputVO.INPUT_TYPE.DOWN, InputVO.INPUT_TYPE.DRAG, InputVO.INPUT_TYPE.DRAG }, Inputs(run));
			InputVO drag = (InputVO)run.Sent("input")[1];
			Assert.Equal(new Vector2(50, 0), drag.delta);
			Assert.True(((InputVO)run.Sent("input")[2]).onUp);

			// A release clears the fall-through at the end of its frame.
			UICamera.fallThrough.SendMessage("OnPress", false);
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
			run.Frames(16);
			Assert.Equal(new[] { InputVO.INPUT_TYPE.DOWN, InputVO.INPUT_TYPE.CLICK, InputVO.INPUT_TYPE.HOLD }, Inputs(run).Distinct());
			Touches(run, Finger(0, 100, TouchPhase.Ended));

			UICamera.fallThrough.SendMessage("OnPress", false);
			run.Frames(1);
			run.notes.Clear();
			Touches(run, Finger(0, 100, TouchPhase.Began), Finger(1, 200, TouchPhase.Began));
			Touches(run, Finger(0, 80, TouchPhase.Moved), Finger(1, 220, TouchPhase.Moved));
			Assert.Equal(new[] { InputVO.INPUT_TYPE.ZOOM }, Inputs(run));
			Assert.Equal(1.5f, ((InputVO)run.Sent("input")[0]).zoomDelta);
		}

		[Fact]
		public void TheGameIsSavedWhenTheAppIsPaused()
		{
			GameRun run = GameRun.Start();
			string saved = Path.Combine(run.dataPath, "GameState", "user1", "GameState");
			Engine.Pause(false);
			Assert.False(File.Exists(saved));
			run.Proxy<EconomyProxy>().AddBricks(50);
			Engine.Pause(true);
			Assert.Contains("bricks=\"" + run.Proxy<EconomyProxy>().currentBricks + "\"", File.ReadAllText(saved));
		}

		[Fact]
		public void AnAlertShowsItsMessageAndItsMediatorGoesWhenItCloses()
		{
			GameRun run = GameRun.Start();
			run.facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "nowhere" });
			Assert.True(run.RunUntil(() => Object.FindObjectOfType<Alert>() != null));
			Alert alert = Object.FindObjectOfType<Alert>();
			Assert.Equal("NavigationProxy >> No element found in tree with id: nowhere", alert.message);
			Assert.True(run.facade.HasMediator(AlertMediator.NAME));
			alert.Close();
			Assert.False(run.facade.HasMediator(AlertMediator.NAME));
		}

		[Fact]
		public void TheIntroLoadsAndItsNextButtonOpensAbout()
		{
			GameRun run = GameRun.Start();
			Opens(run, () => run.facade.SendNotification("changeScene", new ChangeSceneVO { SceneId = "about" }));
			Assert.True(run.facade.HasMediator(IntroMediator.NAME));

			// Sphere2 is pressed through a raycast, which hits nothing in the stand-in engine.
			Intro intro = Object.FindObjectOfType<Intro>();
			GetField<Intro.EventHandler>(intro, "OnNextButtonClicked")();
			Assert.Equal("about", ((ChangeSceneVO)run.Sent("changeScene").Last()).SceneId);
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void TheUnlockerShowsAndHidesTheDebugMenuWhoseButtonsSendTheirNotifications()
		{
			GameRun run = GameRun.Start(placing: Templates);
			DebugUnlocker unlocker = Object.FindObjectOfType<DebugUnlocker>();
			GameObject menu = MainGui.instance.GetComponentInChildren<DebugMenu>(true).gameObject;
			Assert.False(menu.activeSelf);
			unlocker.IsActive = true;
			Assert.True(menu.activeSelf);

			// Off the islands only quitting is offered.
			Tap("button_debugAddBricks");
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
			GameRun run = GameRun.Start(placing: (scene, root) => { IslandScene.Place(scene, root); Templates(scene, root); });
			Object.FindObjectOfType<DebugUnlocker>().IsActive = true;
			Play(run);
			WorldProxy world = run.Proxy<WorldProxy>();
			EconomyProxy economy = run.Proxy<EconomyProxy>();
			int bricks = economy.currentBricks;
			Tap("button_debugAddBricks");
			Assert.Equal(bricks + 100, economy.currentBricks);

			Tap("button_debugAwardAllModels");
			Assert.Equal(run.Proxy<LegoModelProxy>().GetAllLegoModelGameData().Keys.OrderBy(k => k), run.Proxy<PlayerProxy>().GetUnlockedModelIds().OrderBy(k => k));

			// Its button is greyed out in the island's overview mode, which only its slots leave.
			Opens(run, () => run.facade.SendNotification("debugCompleteCurrentMission"));
			Opens(run, () => run.facade.SendNotification("debugCompleteCurrentMission"));
			Assert.True(world.currentIsland.GetMissionData("12").isCompleted);

			// Its type is drawn at random; this seed draws a rebuild of the bunny, which is on the
			// only slot that no mission asks for.
			int dynamic = world.currentIsland.GetDynamicMissions().Count;
			Random.InitState(0);
			Tap("button_debugAddDynamicMission");
			Assert.Equal(dynamic + 1, world.currentIsland.GetDynamicMissions().Count);

			Opens(run, () => Tap("button_debugUnlockAllIslands"));
			Assert.All(world.GetAllIslandData(), i => Assert.False(i.isLocked));

			Opens(run, () => Tap("button_debugWorstCaseScenario"));
			Assert.Equal("31008_Mech", world.currentIsland.GetBuildSlotData("s1").modelGameData.id);
			run.AssertOnlySceneContentExceptions();
		}
	}
}

/*
 * Drives the SDK wrapper through whole game runs and reads back the SDK state, Unity log lines and
 * button interactability. StartWith edits the SDK configuration asset while the Bootstrap scene is
 * placed, so a test's changes are in place when the SDK starts. Tests then change the remote
 * application configuration, press the front page's parents button, or open each policy popup
 * directly. The log handler is added only after GameRun.Start returns, so logs holds only messages
 * logged after start-up. The JSON round-trip test needs no game run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cape.Builder.Json;
using Cape.LegoSdk.Core;
using LEGO.CoreSDK;
using LEGO.CoreSDK.Legal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using view.components.frontpage;

namespace Game.Tests
{
	public class SdkTests
	{
		// The popup a configured policy view shows: open until its close button runs the completion.
		public class PolicyView : MonoBehaviour, IPolicyView
		{
			/// <summary>
			/// Records each requested policy type in call order, and close keeps only the latest
			/// completion handler, so a test must call it before the next Show.
			/// </summary>
			public List<PolicyType?> shown = new List<PolicyType?>();
			public Action close;

			/// <summary>
			/// The policy getter and the locales are ignored; only the type and the completion are
			/// kept.
			/// </summary>
			public void Show(Func<Locale, LegalPolicies> getPolicies, Locale currentLocale, IEnumerable<Locale> supportedLocales, PolicyType? policyType, Action completionHandler)
			{
				shown.Add(policyType);
				close = completionHandler;
			}

			/// <summary>
			/// Does nothing: the popup counts as closed only when the stored completion handler is
			/// called.
			/// </summary>
			public void Close()
			{
			}
		}

		/// <summary>
		/// Filled by the handler StartWith adds; xUnit builds a new test object per test, so each
		/// test starts with an empty list.
		/// </summary>
		List<string> logs = new List<string>();

		// Starts the game with the SDK's configuration asset changed as the test says (test data).
		GameRun StartWith(Action<LegoCoreSdkConfig, GameObject> configure)
		{
			// The placing callback runs for every scene placed, and only Bootstrap gets the
			// configuration change.
			GameRun run = GameRun.Start(null, (scene, root) => {
				if (scene == "Bootstrap")
				{
					configure(Resources.Load<LegoCoreSdkConfig>("LegoSdk/LegoCoreSdkConfig"), root);
				}
			});
			Application.logMessageReceived += (condition, stackTrace, type) => logs.Add(condition);
			return run;
		}

		[Fact]
		public void TheSdkStartsWithTheGameAndTheRemoteConfigurationSwitchesItOffOrAsksForANewerApp()
		{
			GameRun.Start();
			Assert.Equal(CoreSdkState.Initialized, LegoCoreSdk.Instance.State);
			// A true first argument puts the SDK in KillSwitch whatever version is given.
			LEGOSDK.ApplicationConfigurationService.SetRemote(true, "0.0.0");
			Assert.Equal(CoreSdkState.KillSwitch, LegoCoreSdk.Instance.State);
			// With the switch off, this version moves the SDK to the Version state instead.
			LEGOSDK.ApplicationConfigurationService.SetRemote(false, "3.0.1");
			Assert.Equal(CoreSdkState.Version, LegoCoreSdk.Instance.State);
		}

		[Fact]
		public void AConfigurationWithoutAFallbackLocaleIsRefusedAndTheGameStartsWithoutTheSdk()
		{
			// An empty fallback locale makes start-up throw; the exception is recorded in
			// run.exceptions, the game goes on, and the SDK stays Initializing.
			GameRun run = StartWith((config, root) => config.FallbackLocale = "");
			Assert.Contains(run.exceptions, e => e.StartsWith("Exception: [CapeLegoSdk] No fallback locale specified"));
			Assert.Equal(CoreSdkState.Initializing, LegoCoreSdk.Instance.State);
		}

		[Fact]
		public void TheParentsButtonShowsEveryPolicyAndBlocksTheFrontPageUntilItCloses()
		{
			// The shipped configuration names no policy view: the SDK's own popup opens.
			GameRun run = StartWith((config, root) => { });
			Frontpage page = UnityEngine.Object.FindObjectOfType<Frontpage>();
			List<Button> buttons = new List<Button>();
			foreach (string name in new string[] { "_playButton", "_parentsButton", "_userPanelButton" })
			{
				// Reads each private button field of the front page by name; index 1 is the
				// parents button.
				buttons.Add(GameRun.Get<Button>(page, name));
			}
			buttons[1].onClick.Invoke();
			// One frame is enough for the popup to open and the three buttons to turn
			// non-interactable.
			run.Frames(1);
			Assert.Contains("[LEGOSDK] Showing policies: all", logs);
			Assert.All(buttons, b => Assert.False(b.interactable));
			Assert.DoesNotContain("[CapeLegoSdk] All policies popup closed", logs);
			LEGOSDK.Policies.Close();
			// Closing takes two frames to log once and give the buttons back.
			run.Frames(2);
			Assert.Single(logs, "[CapeLegoSdk] All policies popup closed");
			Assert.All(buttons, b => Assert.True(b.interactable));
			run.AssertOnlySceneContentExceptions();
		}

		[Fact]
		public void EachPolicyShowsOnItsOwnAndItsCloseReachesTheWrapper()
		{
			PolicyView view = null;
			// The chained assignment keeps the added component in view so the test can call its
			// stored completion.
			StartWith((config, root) => config.PolicyView = view = root.AddComponent<PolicyView>());
			LegoCoreSdk.Instance.ShowCookiePolicy();
			view.close();
			LegoCoreSdk.Instance.ShowPrivacyPolicy();
			view.close();
			LegoCoreSdk.Instance.ShowTermsPolicy();
			view.close();
			Assert.Equal(new PolicyType?[] { PolicyType.Cookie, PolicyType.Privacy, PolicyType.Terms }, view.shown);
			// FindAll keeps log order, so this also checks that each close was logged right after
			// its own popup.
			Assert.Equal(new string[] { "[CapeLegoSdk] Cookie policy popup closed", "[CapeLegoSdk] Privacy policy popup closed", "[CapeLegoSdk] Terms of service popup closed" },
				logs.FindAll(l => l.StartsWith("[CapeLegoSdk]")));
		}

		// The helpers have no caller in the game; they need nothing of it.
		[Fact]
		public void TheJsonHelpersRoundTripAHashtableAndAnArrayList()
		{
			// Numbers are doubles because parsed values come back as boxed doubles and
			// Assert.Equal compares them with Equals.
			ArrayList parts = new ArrayList { "wing", 2.0, true };
			Hashtable table = new Hashtable { { "name", "Biplane" }, { "bricks", 12.0 }, { "parts", parts } };
			Hashtable back = table.toJson().hashtableFromJson();
			Assert.Equal("Biplane", back["name"]);
			Assert.Equal(12.0, back["bricks"]);
			Assert.Equal(parts, (ArrayList)back["parts"]);
			// A number written without a decimal part still parses to the double 2.0, so the lists
			// compare equal.
			Assert.Equal(parts, "[\"wing\", 2, true]".arrayListFromJson());
			// An object's JSON gives null from arrayListFromJson rather than an exception.
			Assert.Null(table.toJson().arrayListFromJson());
		}
	}
}

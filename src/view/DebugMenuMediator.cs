/*
 * Links the persistent debug menu to PureMVC. On registration it maps each debug notification name
 * to a command class and forwards every menu button press as a notification of the same name.
 * Those names match the button keys in DebugMenu, so a press runs the matching command. After each
 * scene load, and on island mode changes, it enables only the buttons that fit the current scene.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using view.components.gui.debug;

namespace view
{
	/// <summary>
	/// Globally available options in development build/editor. Hides/shows buttons based on relevance in the current scene.
	/// </summary>
	public class DebugMenuMediator : Mediator, IMediator
	{
		private enum SceneType { Island, ModelBuilder, Other };

		/// <summary>
		/// The `new` hides the base Mediator NAME, so lookups by DebugMenuMediator.NAME find this
		/// mediator.
		/// </summary>
		public new const string NAME = "DebugMenuMediator";

		private DebugMenu debugMenu;
		private static Dictionary<string, int> tl = null;

		public DebugMenuMediator(object viewComponent)
			: base(NAME, viewComponent)
		{
			// The menu object survives scene loads. This is why button relevance is recomputed on
			// every onSceneLoadComplete and not only once.
			Object.DontDestroyOnLoad(GetGameObject());
		}

		public override void OnRegister()
		{
			base.OnRegister();

			// The notification names registered here are the same strings DebugMenu uses as
			// command keys. Renaming one side without the other leaves a button that sends a
			// notification no command handles.
			Facade.RegisterCommand("debugAddBricks", typeof(controller.AddBricksCommand));
			Facade.RegisterCommand("debugCompleteCurrentMission", typeof(controller.CompleteMissionCommand));
			Facade.RegisterCommand("debugWorstCaseScenario", typeof(controller.ShowWorstCaseScenarioCommand));
			Facade.RegisterCommand("debugUnlockAllIslands", typeof(controller.UnlockAllIslandsCommand));
			Facade.RegisterCommand("debugAwardAllModels", typeof(controller.AwardAllModels));
			Facade.RegisterCommand("debugAddDynamicMission", typeof(controller.AddDynamicMissionCommand));
			Facade.RegisterCommand("quitGame", typeof(controller.QuitGameCommand));

			debugMenu = GetGameObject().GetComponent<DebugMenu>();
			debugMenu.DebugButtonPressed += DebugMenu_DebugButtonPressed;
		}

		private void DebugMenu_DebugButtonPressed(string command)
		{
			// The command string goes out unchanged as the notification name and has no body, so
			// the registered commands receive a null note.Body.
			SendNotification(command);
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> notificationInterests = new List<string>();
			notificationInterests.Add("onSceneLoadComplete");
			notificationInterests.Add("changeIslandMode");

			return notificationInterests;
		}

		public override void HandleNotification(INotification note)
		{
			Debug.Log("[DebugMenuMediator] > " +
					  "HandleNotification - " + note.Name);

			switch (note.Name)
			{
				case "onSceneLoadComplete":
					SceneType sceneType = SceneType.Other;
					// ModelBuilder is tested first. A scene whose name contains both words, such
					// as "IslandModelBuilder", counts as ModelBuilder and hides the island
					// buttons.
					if (SceneManager.GetActiveScene().name.Contains("ModelBuilder"))
					{
						sceneType = SceneType.ModelBuilder;
					}
					else if (SceneManager.GetActiveScene().name.Contains("Island"))
					{
						sceneType = SceneType.Island;
					}

					// Quit stays enabled in every scene. The other buttons are enabled or
					// disabled, not removed, so the grid layout keeps its shape.
					debugMenu.ShowButton("quitGame", true);
					debugMenu.ShowButton("debugCompleteCurrentMission", sceneType == SceneType.Island);
					debugMenu.ShowButton("debugAddDynamicMission", sceneType == SceneType.Island);
					debugMenu.ShowButton("debugUnlockAllIslands", sceneType == SceneType.Island);
					debugMenu.ShowButton("debugAwardAllModels", sceneType == SceneType.Island);
					debugMenu.ShowButton("debugAddBricks", sceneType == SceneType.Island);
					debugMenu.ShowButton("debugWorstCaseScenario", sceneType == SceneType.Island);

					debugMenu.ShowButton("debugBuildModel", sceneType == SceneType.ModelBuilder);
					break;

				case "changeIslandMode":
					// The body has to be an IslandModeVO. Mission completion is offered in every
					// mode except OVERVIEW, the island's normal mode.
					if ((note.Body as model.vo.IslandModeVO).mode == IslandEnum.MODE.OVERVIEW)
					{
						debugMenu.ShowButton("debugCompleteCurrentMission", false);
					}
					else
					{
						debugMenu.ShowButton("debugCompleteCurrentMission", true);
					}
					break;

				default:
					break;
			}
		}

		// Get the main game object
		private GameObject GetGameObject()
		{
			return ViewComponent as GameObject;
		}

		public override void OnRemove()
		{
			// Remove the viewComponent ref
			ViewComponent = null;
		}
	}
}

/*
 * Defines the application's PureMVC facade: a singleton that holds the notification names used
 * across the app and maps some of them to command types. Getting Instance the first time creates
 * the facade, and the PureMVC base constructor then initializes the controller, where the
 * overridden InitializeController registers the commands. Startup sets the started flag and then
 * sends STARTUP with the given app object as the notification body, so the registered startup
 * command receives that object.
 */
using UnityEngine;
using PureMVC.Interfaces;
using controller;

public class ApplicationFacade : PureMVC.Patterns.Facade
{
	#region Notifications
	
	/// <summary>
	/// Notification names; PureMVC routes by string, so a sender and its receivers must use exactly
	/// the same value.
	/// </summary>
	public const string STARTUP = "startup";
	public const string CHANGE_SCENE = "changeScene";
	public const string TEARDOWN_SCENE = "teardownScene";
	
	public const string SCENE_CHANGED = "onSceneChanged";
	public const string SCENE_START = "onSceneStart";
	public const string SCENE_LOAD_START = "onSceneLoadStart";
	public const string SCENE_LOAD_COMPLETE = "onSceneLoadComplete";
	public const string SCENE_MODELS_LOADED = "onSceneModelsLoaded";
	public const string LEGO_MODEL_LOADED = "onLegoModelLoaded";
	public const string LEGO_MODEL_UNLOADED = "onLegoModelUnLoaded";
		
	public const string START_SOUND = "StartSound";
	public const string STOP_SOUND = "StopSound";
	public const string CHANGE_SOUND = "ChangeSound";
	
	public const string ALERT = "alert";
	public const string INPUT = "input";
	
	public const string GUI_EVENT = "guiEvent";
	public const string GUI_LOCK_INPUT = "guiLockInput";
	public const string GUI_UNLOCK_INPUT = "guiUnlockInput";
	public const string DEVICE_BACK = "deviceBack";
		
	public const string ISLAND_CHANGE_MODE = "changeIslandMode";
	public const string ISLAND_EMPTY_BUILD_SLOT_SELECTED = "onEmptyBuildSlotSelected";
	public const string ISLAND_REBUILD_MISSION_SELECTED = "onRebuildMissionSelected";
	public const string ISLAND_REBUILD_SKU_MISSION_SELECTED = "onRebuildMissionSKUSelected";
	public const string ISLAND_EXIT_CLICKED = "onIslandExitClicked";
	public const string MOVE_MICRO_BUILD = "moveMicroBuild";
	
	public const string BUILD_MODE_EVENT = "buildModeEvent";
	
	public const string ECONOMY_CHANGED = "economy_changed";
	public const string PLAYER_UPDATE = "player_update";
	
	public const string BRICK_SPAWN_REWARD = "brick_reward";
	
	public const string ACHIVEMENT = "achivement";
	
	public const string DEBUG_BUILD_MODEL = "debugBuildModel";
	public const string DEBUG_ADD_BRICKS = "debugAddBricks";
	public const string DEBUG_COMPLETE_MISSION = "debugCompleteCurrentMission";
	public const string DEBUG_UNLOCK_ALL_ISLANDS = "debugUnlockAllIslands";
	public const string DEBUG_AWARD_ALL_MODELS = "debugAwardAllModels";
	public const string DEBUG_ADD_DYNAMIC_MISSION = "debugAddDynamicMission";
	public const string DEBUG_WORST_CASE = "debugWorstCaseScenario";
	
	public const string BACK_TO_FRONTPAGE = "backToFrontpage";
	public const string QUIT_GAME = "quitGame";
	public const string SWITCH_USER = "switchUser";
	
	public const string MODEL_BUILDER_ON_MODEL_BUILD_COMPLETED = "modelBuilderOnModelBuildCompleted";
	
	#endregion
	
	private static bool _isstarted = false;
	
	/// <summary>
	/// Protected, so instances come only through Instance or a subclass.
	/// </summary>
	protected ApplicationFacade() {}

	public static IFacade Instance
	{
		get {
			// Double-checked locking: the outer test skips the lock once the shared instance
			// exists, and the inner test stops two threads that both saw null from each creating a
			// facade. m_instance and m_staticSyncRoot are statics of the PureMVC base Facade.
			if (m_instance == null) {
				lock (m_staticSyncRoot) {
					if (m_instance == null) m_instance = new ApplicationFacade();
				}
			}
			return m_instance;
		}
	}
	
	protected override void InitializeController()
	{
		// The base call sets up the controller before any registration. Each RegisterCommand ties
		// a notification name to a command type, and PureMVC creates and runs a new instance of
		// that type whenever the name is sent.
		base.InitializeController();
		
		RegisterCommand(STARTUP, typeof(StartupCommand));
		RegisterCommand(CHANGE_SCENE, typeof(ChangeSceneCommand));
		
		RegisterCommand(ALERT, typeof(AlertCommand));
		
		RegisterCommand(BACK_TO_FRONTPAGE, typeof(BackToFrontPageComand));
		RegisterCommand(SWITCH_USER, typeof(SwitchUserCommand));
		
		RegisterCommand(MODEL_BUILDER_ON_MODEL_BUILD_COMPLETED, typeof(ModelBuilderBuildCompletedCommand));
	}
	
	public static bool isStarted {
		get { return _isstarted; }
	}
	
	/// <summary>
	/// The flag is set before sending, so code run by the startup command already sees isStarted as
	/// true.
	/// </summary>
	public void Startup(object app)
	{
		_isstarted = true;
		SendNotification(STARTUP, app);
	}
}

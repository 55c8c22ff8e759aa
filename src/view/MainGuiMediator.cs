/*
 * Connects the main GUI prefab's panels to the PureMVC model and notification bus. When the
 * mediator is registered, it finds each panel under the GUI GameObject, hides most of them, and
 * subscribes to their events. Each panel event then becomes a model change, a "guiEvent" or other
 * notification, or a change to which panels are shown. Incoming notifications drive scene changes,
 * island modes, the loader sequence and overlays. The scene-loading loader runs as a chain of
 * handlers that each unsubscribe themselves before subscribing the next step. Island panels are
 * refilled from the WorldProxy after most state changes.
 */
using PureMVC.Interfaces;
using Scripts.Core;
using Scripts.Core.Rendering;
using Scripts.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using view.components;
using view.components.gui;
using view.components.island;
using view.elements;
using view.modelbuilder;
namespace view
{
	public class MainGuiMediator : PureMVC.Patterns.Mediator
	{
		public new const string NAME = "MainGuiMediator";

		/// <summary>
		/// The view component is expected to be a GameObject; GetGameObject casts it with "as", so
		/// any other type gives null here and in every later lookup.
		/// </summary>
		public MainGuiMediator(object viewComponent) : base(NAME, viewComponent)
		{
			// Keeps the GUI object alive across scene loads, so a single mediator and its panel
			// references serve every scene.
			UnityEngine.Object.DontDestroyOnLoad(GetGameObject());
		}

		/// <summary>
		/// Caches proxies and panels and wires panel events, so it must run before any notification
		/// reaches HandleNotification. GetComponentInChildren without an argument skips inactive
		/// objects, so those panels must be active in the hierarchy at this point. Panels fetched
		/// with GetComponentsInChildren(true) may be inactive; only the first match is used.
		/// </summary>
		public override void OnRegister()
		{
			base.OnRegister ();
			mainGui = GetGameObject().GetComponent<MainGui>();

			worldProxy = Facade.RetrieveProxy<model.WorldProxy>();
			economyProxy = Facade.RetrieveProxy<model.EconomyProxy>();
			legomodelProxy =  Facade.RetrieveProxy<model.LegoModelProxy>();
			playerProxy = Facade.RetrieveProxy<model.PlayerProxy>();
			navigationProxy = Facade.RetrieveProxy<model.NavigationProxy>();
			backdrop = GetGameObject().GetComponentInChildren<Backdrop>();
			backdrop.gameObject.SetActive(false);

			microBuildPanel = GetGameObject().GetComponentInChildren<MicroBuildPanel>();
			microBuildPanel.OnShowMicroBuild += HandleOnShowMicroBuild;
			microBuildPanel.OnAcceptMicroBuild += HandleOnAcceptMicroBuild;
			microBuildPanel.OnDeleteMicroBuild += HandleOnDeleteMicroBuild;
			microBuildPanel.OnAttention += HandleOnAttention;
			microBuildPanel.gameObject.SetActive(false);

			// Index 0 throws if the prefab has no IslandPanel, so the GUI prefab must contain one.
			var panels = GetGameObject().GetComponentsInChildren<IslandPanel>(true);
			islandPanel = panels[0];
			islandPanel.gameObject.SetActive(false);
			islandPanel.OnShowReward += HandleOnShowReward;
			islandPanel.OnCollectReward += HandleOnCollectReward;
			islandPanel.OnCollectYield += HandleOnCollectYield;
			islandPanel.OnAcceptClearDone += HandleOnAcceptClearDone;
			islandPanel.OnAttention += HandleOnAttention;
			islandPanel.OnBuildIcon += HandleOnBuildIcon;
			islandPanel.OnRebuildIcon += HandleOnRebuildIcon;
			islandPanel.OnRebuildSKUIcon += HandleOnRebuildSKUIcon;
			islandPanel.OnClearIcon += HandleOnClearIcon;
			islandPanel.OnExit += HandleOnIslandExit;
			islandPanel.LockInput += IslandPanel_LockInput;
			islandPanel.OnBuyIsland += IslandPanel_OnBuyIsland;

			infoPanel = GetGameObject().GetComponentInChildren<InfoPanel>();
			infoPanel.gameObject.SetActive(false);
			infoPanel.OnShowBluePrints += HandleOnShowBluePrints;

			blueprintPanel = GetGameObject().GetComponentInChildren<BlueprintPanel>();
			blueprintPanel.OnStartBuild +=HandleOnStartBuildFromBlueprintPanel;
			blueprintPanel.OnPlaceMicroBuild += HandleOnPlaceMicroBuild;
			blueprintPanel.OnClose += HandleOnCloseBlueprint;

			backPanel = GetGameObject().GetComponentInChildren<BackPanel>();
			backPanel.gameObject.SetActive(false);
			backPanel.OnNavigateBack += HandleOnNavigateBack;

			var modelInfoPanels = GetGameObject().GetComponentsInChildren<ModelInfoPanel>(true);
			modelInfoPanel = modelInfoPanels[0];
			modelInfoPanel.gameObject.SetActive(false);
			modelInfoPanel.OnClear += HandleOnClear;
			modelInfoPanel.OnStartMove += HandleOnStartMove;
			modelInfoPanel.OnRepair += HandleOnRepair;
			modelInfoPanel.OnCollectYield += HandleOnCollectYield;
			modelInfoPanel.OnShowClearWindow += HandleOnShowClearWindow;
			modelInfoPanel.OnNeedBubble += HandleOnNeedBubble;

			// Starts loading sitemap data directly while the mediator registers.
			HandleOnEndpointSettingsReady ();

			var buildModePanels = GetGameObject().GetComponentsInChildren<BuildModePanel>(true);
			buildModePanel = buildModePanels[0];
			buildModePanel.OnContinueFromBuildMode += HandleOnContinueButtonPress;
			buildModePanel.ShowContinueButton(false);
			buildModePanel.gameObject.SetActive(false);

			achivementPanel = GetGameObject().GetComponentInChildren<AchivementPanel>();

			mapPanel = GetGameObject().GetComponentInChildren<MapPanel> ();
			mapPanel.OnIslandClicked += HandleOnIslandExit;
			mapPanel.OnShowMapClicked += HandleOnShowMap;
			mapPanel.gameObject.SetActive (false);

			loaderPanel = GetGameObject().GetComponentInChildren<LoaderPanel>();
			loaderPanel.gameObject.SetActive(false);

			loaderPanel3D = GetGameObject().GetComponentInChildren<LoaderPanel3D>();
			loaderPanel3D.gameObject.SetActive(false);

			buildMissionsPanel = GetGameObject().GetComponentInChildren<BuildMissionsPanel>();
			// The build missions panel reuses the normal build path: choosing a model sends the
			// same BUILD guiEvent as the blueprint panel does.
			buildMissionsPanel.OnBuildMissionSKUSelected += (sender, e) => HandleOnBuild(e.SlotId, e.ModelGameData.id);

			// The loader and its 3D counterpart are switched on last, so the first screen starts
			// with the loader showing the ID graphic; onSceneLoadStart later hides that graphic.
			loaderPanel.gameObject.SetActive(true);
			loaderPanel.ShowLegoID(true);
			loaderPanel3D.gameObject.SetActive(true);
			achivementPanel3D = GetGameObject().GetComponentInChildren<AchivementPanel3D>();
			achivementPanel3D.gameObject.SetActive(false);

			// First throws if no child Camera is named "GuiCamera3D". GetComponentsInChildren
			// without true only sees active cameras.
			guiCamera3D = GetGameObject().GetComponentsInChildren<Camera>().Where(n => n.name == "GuiCamera3D").First();

		}

		/// <summary>
		/// Only these names are delivered to HandleNotification; a new case below also needs its
		/// name added here.
		/// </summary>
		public override IList<string> ListNotificationInterests()
		{
			IList<string> notifications = new List<string>();
			notifications.Add("changeScene");
			notifications.Add("changeIslandMode");
			notifications.Add("moveMicroBuild");
			notifications.Add("economy_changed");
			notifications.Add("player_update");
			notifications.Add("buildModeEvent");
			notifications.Add("achivement");
			notifications.Add("onSceneLoadStart");
			notifications.Add("onSceneLoadComplete");
			notifications.Add("teardownScene");
			notifications.Add("deviceBack");
			notifications.Add("guiUnlockInput");
			notifications.Add("guiLockInput");
			notifications.Add("onEmptyBuildSlotSelected");
			notifications.Add("onRebuildMissionSelected");
			notifications.Add("onRebuildMissionSKUSelected");
			return notifications;
		}

		public override void HandleNotification(INotification note)
		{
			switch (note.Name)
			{

			// These arrive after IslandPanel_LockInput broadcasts them, so a lock request from the
			// island panel returns here and locks both the island and map panels together.
			case "guiLockInput":
				islandPanel.LockIslandPanelInput (true);
				mapPanel.LockMapPanelInput (true);
				break;

			case "guiUnlockInput":
				islandPanel.LockIslandPanelInput (false);
				mapPanel.LockMapPanelInput (false);
				break;

			// Starts the loader sequence: onSceneLoadComplete, FillLoader, HideLoader,
			// OnLoaderHidden, then ShowNewSceneGui. The progress handler added here is removed on
			// load complete. A second start without a complete would add it twice.
			case "onSceneLoadStart":
				loaderPanel.SetProgress(0);
				loaderPanel.OnProgressRequest += HandleOnProgressRequest;
				// The 3D GUI camera renders the 3D loader; OnLoaderHidden disables it again.
				guiCamera3D.enabled = true;
				loaderPanel.gameObject.SetActive(true);
				loaderPanel.ShowLegoID(false);
				loaderPanel.AnimIn();

				loaderPanel3D.gameObject.SetActive(true);
				loaderPanel3D.BrickColor = Facade.RetrieveProxy<model.SavegameSlotsProxy>().CurrentSlot.Color;
				SetLoaderModel();
				backdrop.gameObject.SetActive ( true );
				break;

			case "onSceneLoadComplete":
				loaderPanel.OnProgressRequest -= HandleOnProgressRequest;
				FillLoader();
				blueprintPanel.gameObject.SetActive(false);
				break;

			// Ignored outside island scenes. On an island, the first press closes whichever
			// overlays are open. Only when none is open does it send "backToFrontpage".
			case "deviceBack":
				if (!SceneNames.IsIsland (navigationProxy.GetCurrentScene ())) { return; }
				if (backdrop.gameObject.activeInHierarchy || mapPanel.mapVisible || blueprintPanel.IsOpen() || islandPanel.IsOpen() || buildMissionsPanel.IsOpen()) {
					backdrop.gameObject.SetActive (false);
					mapPanel.ShowMap (false, true);
					blueprintPanel.Hide ();
					islandPanel.HideOpenPanels ();
					buildMissionsPanel.Hide ();
				} else {
					SendNotification ("backToFrontpage");
				}
				break;

			case "achivement":
				model.vo.AchivementVO data = note.Body as model.vo.AchivementVO;
				achivementPanel.ShowAchivement(data);
				break;

			case "buildModeEvent":
				model.vo.BuildModeVO buildModeVO = note.Body as model.vo.BuildModeVO;
				// The continue button appears only when every module is placed correctly; for
				// example, 3 of 5 placed keeps it hidden, and 5 of 5 shows it.
				buildModePanel.ShowContinueButton(buildModeVO.modulesPlacedCorrect == buildModeVO.modulesTotal);
				break;

			// Hides every scene panel and clears the island panel so nothing from the old scene
			// stays visible. Island scenes then refresh the blueprint count from the number of
			// unlocked models.
			case "changeScene":
				if (microBuildPanel.gameObject.activeSelf) { microBuildPanel.gameObject.SetActive(false); }
				if (modelInfoPanel.gameObject.activeSelf) { modelInfoPanel.gameObject.SetActive(false); }
				if (islandPanel.gameObject.activeSelf) { islandPanel.gameObject.SetActive(false); }
				if (infoPanel.gameObject.activeSelf) { infoPanel.gameObject.SetActive(false); }
				if (buildModePanel.gameObject.activeSelf) { buildModePanel.gameObject.SetActive(false); }
				if (mapPanel.gameObject.activeSelf) { mapPanel.gameObject.SetActive(false); }
				if (backPanel.gameObject.activeSelf) { backPanel.gameObject.SetActive(false); }

				islandPanel.Clear();

				switch (navigationProxy.GetCurrentScene())
				{
				case SceneNames.Frontpage:
					break;
				case SceneNames.DesertIsland:
				case SceneNames.EagleIsland:
				case SceneNames.HomeIsland:
				case SceneNames.ReefIsland:
				case SceneNames.TrainIsland:
					infoPanel.SetBlueprintAmount(Facade.RetrieveProxy<model.PlayerProxy>().GetUnlockedModelIds().Count());				
					break;
				}
				break;

			// A micro build being moved is handed to all three panels that show the current micro
			// build, with the island's missions refreshed first.
			case "moveMicroBuild":
				model.vo.MoveMicrobuildVO vo = note.Body as model.vo.MoveMicrobuildVO;
				microBuildPanel.UpdateMissions(worldProxy.currentIsland.GetAllMissions());
				microBuildPanel.gameObject.SetActive(true);
				microBuildPanel.UpdateMicroBuildData(vo.microBuildData);
				islandPanel.UpdateCurrentMicroBuildData(vo.microBuildData);
				modelInfoPanel.UpdateCurrentMicroBuildData(vo.microBuildData);
				break;

			// Rebuilds the GUI for the island mode in the body. AREA and NONE refill the island
			// panel, MODEL shows the slot or micro build selected by islandMode.id, and any other
			// mode hides the island panel. The micro build panel shows only when the player has
			// unlocked micro build models and the mode isn't OVERVIEW.
			case "changeIslandMode":
				infoPanel.gameObject.SetActive(true);
				mapPanel.gameObject.SetActive(true);
				mapPanel.SetIslandsUnlocked (worldProxy.GetIslandUnlockState ());
				model.vo.IslandModeVO islandMode = note.Body as model.vo.IslandModeVO;
				// Achievements queued while the island GUI was down are shown once it returns.
				if (achivementPanel.HasAchivementQue()) achivementPanel.ShowAchivement();
				microBuildPanel.UpdateBuildSlots(islandMode.buildslots, worldProxy.currentIsland.GetAllBuildSlotData().ToArray());
				Island currentIsland = Facade.RetrieveMediator<IslandMediator> ().GetCurrentIsland ();
				microBuildPanel.gameObject.SetActive (GetPlayerMicroBuildData ().Count () > 0 && !(islandMode.mode == IslandEnum.MODE.OVERVIEW));
				
				if (islandMode.mode == IslandEnum.MODE.AREA || islandMode.mode == IslandEnum.MODE.NONE)
				{
					islandPanel.Clear();
					islandPanel.UpdateBuildSlots(islandMode.buildslots, worldProxy.currentIsland.GetAllBuildSlotData().ToArray());
					islandPanel.UpdateObstacles(islandMode.obstacles, worldProxy.currentIsland.GetAllObstacleData());
					islandPanel.UpdateExits(islandMode.exits, worldProxy.currentIsland.GetAllExitData());
					islandPanel.UpdateMissions(GetCurrentMissions());
					islandPanel.SetBluePrintAnimOutPos(microBuildPanel.GetMicroBuildButtonPosition(), microBuildPanel.GetMicroBuildButtonPosition());
					islandPanel.showClearMissions = worldProxy.getIsland("HomeIsland").GetMissionData("12").isCompleted;
					islandPanel.SetBlueprints(legomodelProxy.GetAllLegoModelGameData());
					islandPanel.SetModelVOs(legomodelProxy.GetAllLegoModelVOs());
					islandPanel.gameObject.SetActive(true);
					// In AREA mode, any movable micro build on the island hides the island panel
					// while it is being moved.
					if (islandMode.mode == IslandEnum.MODE.AREA)
					{
						microBuildPanel.UpdateBuildSlots(islandMode.buildslots, worldProxy.currentIsland.GetAllBuildSlotData().ToArray());
						if (worldProxy.currentIsland.GetAllMicroBuildData().Where(m => m.moveable).Count() > 0) islandPanel.gameObject.SetActive(false);
					} else if (worldProxy.currentIsland.GetAllMicroBuildData().Where(m => m.moveable).Count() > 0){
						//even if we are moving, reset microbuild button panel in moving mode
						HandleOnAcceptMicroBuild(microBuildPanel.GetMicroBuildData());
					}
				} else {
					islandPanel.gameObject.SetActive(false);
				}

				// The id is looked up first as a build slot; if no slot has that id, it is treated
				// as a micro build id.
				if (islandMode.mode == IslandEnum.MODE.MODEL)
				{
					model.vo.island.BuildslotData slotData = worldProxy.currentIsland.GetBuildSlotData(islandMode.id);
					if (slotData != null)
					{
						// Any micro build still held in the micro build panel is committed before
						// the model info panel opens; HandleOnAcceptMicroBuild returns at once
						// when there is none.
						HandleOnAcceptMicroBuild(microBuildPanel.GetMicroBuildData());
						modelInfoPanel.currentBuildslotData = slotData;
						modelInfoPanel.SetModelVOs(legomodelProxy.GetAllLegoModelVOs());
						// First throws unless the notification's build slot list contains the slot
						// found by id.
						modelInfoPanel.currentBuildslot = islandMode.buildslots.Where(s=>s.id == slotData.id).First();
						modelInfoPanel.UpdateMissions(worldProxy.currentIsland.GetAllMissions());
						if (slotData.isBuildOn)
						{
							modelInfoPanel.gameObject.SetActive(true);
							// attentionBubbleClicked is true only while HandleOnAttention's
							// SELECT_BUILDSLOT notification is being handled, which lets the panel
							// tell a bubble tap from other selections.
							modelInfoPanel.UpdateButtons(true, attentionBubbleClicked);
						} else {
							modelInfoPanel.UpdateButtons(false, attentionBubbleClicked);
							modelInfoPanel.gameObject.SetActive(false);
						}
					}
					else
					{
						model.vo.island.MicrobuildData microbuildData = worldProxy.currentIsland.GetmicrobuildData(islandMode.id);
						microBuildPanel.gameObject.SetActive(true);
						microBuildPanel.UpdateMicroBuildData(microbuildData);
						modelInfoPanel.gameObject.SetActive(false);
					}
				} else {
					modelInfoPanel.UpdateButtons(false, false);
					modelInfoPanel.gameObject.SetActive(false);
				}

				backPanel.gameObject.SetActive(true);

				// NONE mode shows only the second back-panel button; every other mode shows the
				// first with the ZOOM_OUT state.
				if(islandMode.mode == IslandEnum.MODE.NONE)
				{
					backPanel.ShowButtons(false,true);
				}
				else
				{
					backPanel.ShowButtons(true, false);
					backPanel.SetState(global::view.components.gui.BackPanel.BackState.ZOOM_OUT);
				}
				// Forces the island panel to redraw its bubbles after all of the updates above.
				islandPanel.ForceBubbleUpdate();

				break;

			case "economy_changed":
				model.vo.EconomyVO eVO = note.Body as model.vo.EconomyVO;
				infoPanel.SetBrickAmount(eVO.brickAmountNow);
				break;

			// An empty slot chosen on the island opens the blueprint panel for it.
			case "onEmptyBuildSlotSelected":
				HandleOnShowCurrentSlotModels(worldProxy.currentIsland.GetBuildSlotData((note.Body as model.vo.IslandModeVO).id));
				break;

			// Both icons share one handler, and the notification name picks the SKU variant; they
			// are sent by HandleOnRebuildIcon and HandleOnRebuildSKUIcon.
			case "onRebuildMissionSelected":
			case "onRebuildMissionSKUSelected":
				ShowBuildMissions((string)note.Body, note.Name == "onRebuildMissionSKUSelected");
				break;

			case "player_update":
				model.vo.PlayerVO pVO = note.Body as model.vo.PlayerVO;
				int num = pVO.allowedModels.Count ();
				break;

			default:
				break;
			}
		}

		/// <summary>
		/// Picks what the 3D loader shows from the scenes being left and entered. Arriving at
		/// HomeIsland from anywhere except Frontpage, or leaving ModelBuilder or Frontpage, makes
		/// the previous scene decide. For example, ReefIsland to HomeIsland becomes ReefIsland: no
		/// model, with both sprite flags set. DesertIsland entered from Frontpage becomes Frontpage
		/// and falls to the rotating brick.
		/// </summary>
		private void SetLoaderModel ()
		{
			string current = navigationProxy.GetCurrentScene();
			string previous = navigationProxy.GetPreviousScene();
			bool needsSpriteBackgroundCleared = false;
			bool needsSpriteToShow = false;

			if(current == SceneNames.HomeIsland && (previous != SceneNames.Frontpage)) {
				current = previous;
			}
			if(previous == SceneNames.ModelBuilder || previous == SceneNames.Frontpage) {
				current = previous;
			}

			Debug.Log("Making a loader. Based on: "+current);

			// Only the default case passes a model; the island cases pass null and rely on the two
			// sprite flags instead.
			GameObject loaderModel;
			switch (current) {
				case SceneNames.TrainIsland:
				case SceneNames.DesertIsland:
					needsSpriteBackgroundCleared = true;
					
					Debug.Log("Use boat");
					loaderModel = null;
					break;
				case SceneNames.EagleIsland:
					needsSpriteBackgroundCleared = true;
					needsSpriteToShow = true;
					
					loaderModel = null;
					Debug.Log("Use seaplane");
					break;
				case SceneNames.ReefIsland:
					needsSpriteBackgroundCleared = true;
					needsSpriteToShow = true;
					
					loaderModel = null;
					Debug.Log("Use plane");
					break;
				default:
					loaderModel = loaderPanel3D.rotatingBrick.gameObject;
					break;
			}
			loaderPanel3D.AddModel(loaderModel, needsSpriteBackgroundCleared, needsSpriteToShow);
			// The brick colour is set again after AddModel, after the model for this load has been
			// added.
			loaderPanel3D.BrickColor = Facade.RetrieveProxy<model.SavegameSlotsProxy>().CurrentSlot.Color;
		}

		/// <summary>
		/// Runs on load complete; HideLoader runs once the fill animation to the current load
		/// progress ends.
		/// </summary>
		private void FillLoader ()
		{
			loaderPanel.OnFillAnimComplete += HideLoader;
			loaderPanel.DoFillAnim (navigationProxy.GetLoadProgress ());
		}

		/// <summary>
		/// Each step unsubscribes itself before subscribing the next, so repeated scene loads don't
		/// stack handlers.
		/// </summary>
		private void HideLoader ()
		{
			loaderPanel.OnFillAnimComplete -= HideLoader;
			loaderPanel.OnAnimatedOut += OnLoaderHidden;

			loaderPanel3D.RemoveModel();
			loaderPanel.AnimOut();
		}

		private void OnLoaderHidden ()
		{
			loaderPanel.OnAnimatedOut -= OnLoaderHidden;

			loaderPanel3D.gameObject.SetActive (false);
			loaderPanel.gameObject.SetActive(false);
			backdrop.gameObject.SetActive(false);
			// Renders one last frame before the camera is turned off, after the loader objects
			// were deactivated.
			guiCamera3D.Render();
			guiCamera3D.enabled = false;
			ShowNewSceneGui ();	
		}

		/// <summary>
		/// ModelBuilder gets the back panel in BACK state and the build mode panel for the current
		/// model, with continue hidden until buildModeEvent reports every module placed.
		/// "onSceneStart" is sent for every scene.
		/// </summary>
		private void ShowNewSceneGui ()
		{
			string newScene = this.navigationProxy.GetCurrentScene ();
			if(newScene == SceneNames.ModelBuilder) {
				backPanel.gameObject.SetActive(true);
				backPanel.ShowButtons(true,false);
				backPanel.SetState(global::view.components.gui.BackPanel.BackState.BACK);
				buildModePanel.gameObject.SetActive(true);
				buildModePanel.ShowModel(Facade.RetrieveProxy<model.BuildStateProxy> ().currentModelId);
				buildModePanel.ShowContinueButton(false);
			}
			loaderPanel.gameObject.SetActive (false);
			SendNotification("onSceneStart");		
		}
		
		/// <summary>
		/// The lock is sent as a notification rather than applied directly; see the "guiLockInput"
		/// case.
		/// </summary>
		private void IslandPanel_LockInput (bool shouldLock)
		{
			string noteName = shouldLock ? "guiLockInput" : "guiUnlockInput";
			SendNotification (noteName);
		}
		
		private void HandleOnProgressRequest ()
		{
			loaderPanel.SetProgress (navigationProxy.GetLoadProgress ());
		}

		/// <summary>
		/// Press and release input is allowed only while MainGui reports no fall-through.
		/// </summary>
		public Boolean allowPressRelease ()
		{
			return !(mainGui.IsFallThoughActive());
		}
		
		/// <summary>
		/// Zoom is blocked while the backdrop is up, and the backdrop is active whenever a modal
		/// panel is open.
		/// </summary>
		public Boolean allowZoom ()
		{
			return backdrop.gameObject.activeSelf == false;
		}

		UnityEngine.GameObject GetGameObject()
		{
			return ViewComponent as UnityEngine.GameObject;
		}

		/// <summary>
		/// After removal, GetGameObject returns null, so panel lookups must not run again.
		/// </summary>
		public override void OnRemove ()
		{
			ViewComponent = null;
		}

		/// <summary>
		/// The refreshes below act only while the island panel is active, so calls made during
		/// other scenes or modes do nothing.
		/// </summary>
		public void UpdateDynamicMission()
		{
			if(islandPanel.gameObject.activeSelf)
			{
				islandPanel.UpdateMissions(GetCurrentMissions());
				islandPanel.Clear();
			}
		}

		public void ShowObstacleInactive(string obstacleId)
		{
			if(islandPanel.gameObject.activeSelf)
			{
				islandPanel.ShowObstacleInactive(obstacleId, worldProxy.currentIsland.GetObstacleData(obstacleId));
			}
		}

		public void UpdateIslandPanel()
		{
			if(islandPanel.gameObject.activeSelf)
			{
				islandPanel.Clear();
			}
		}

		/// <summary>
		/// Unlocked models filtered to the MICROBUILD category; an empty list keeps the micro build
		/// panel hidden in changeIslandMode.
		/// </summary>
		List<model.vo.legomodel.ModelGameData> GetPlayerMicroBuildData()
		{
			return legomodelProxy.GetLegoModelGameDatas(playerProxy.GetUnlockedModelIds()).Where(b => b.category == ModelEnum.CATEGORY.MICROBUILD).ToList();
		}

		void HandleOnShowMicroBuild()
		{
			Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("MicroBuildBlueprintPanel Open", false);
			islandPanel.HideBuyIslandPanel ();
			blueprintPanel.modelsSelectable = true;
			blueprintPanel.SetModelVOs(legomodelProxy.GetAllLegoModelVOs());
			// The blueprint list holds only the player's unlocked micro builds; choosing one ends
			// in HandleOnPlaceMicroBuild.
			blueprintPanel.SetBlueprints(GetPlayerMicroBuildData(), economyProxy.currentBricks, true, null);
			backdrop.gameObject.SetActive(true);
		}

		/// <summary>
		/// Commits a micro build at its current position and tells the controller about its
		/// placement. Null means no micro build is pending, so nothing happens. A dynamic mission
		/// counts when one of its goals asks for this micro build's model on a slot the micro build
		/// is connected to. The first goal of the first such mission supplies buildSlotId; with
		/// none, buildSlotId is empty.
		/// </summary>
		void HandleOnAcceptMicroBuild(model.vo.island.MicrobuildData data)
		{
			if(data == null) {
				return;
			}

			worldProxy.currentIsland.MoveMicroBuild(data.id, data.position, false);
			islandPanel.Clear();
			microBuildPanel.Clear ();

			var dynamicMissions = worldProxy.currentIsland.GetDynamicMissions();
			var dynamicMissionsFiltered = dynamicMissions.Where(
				m => m.goals.Count(g => 
				                   g.microbuildRequired == data.modelGameData.id && 
				                   data.connectedBuildSlotIds.Contains(g.slotId)) > 0);
			
			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.buildSlotIds = data.connectedBuildSlotIds;
			guivo.type = model.vo.GuiVO.GUI_TYPE.PLACE_MICRO_BUILD;
			guivo.microbuildId = data.id;

			if (dynamicMissionsFiltered.Count () > 0)
			{
				// Only one mission will be in there for now..
				// We have to handle this better in the future, especially if we
				// have more "main" microbuilds that you can place
				guivo.buildSlotId = dynamicMissionsFiltered.First().goals[0].slotId;
			} else {
				guivo.buildSlotId = string.Empty;
			}
			islandPanel.gameObject.SetActive(true);
			
			// All three panels drop the current micro build so none of them keeps showing the one
			// just placed.
			islandPanel.UpdateCurrentMicroBuildData(null);
			microBuildPanel.UpdateMicroBuildData(null);
			modelInfoPanel.UpdateCurrentMicroBuildData(null);
			
			SendNotification("guiEvent", guivo);
			microBuildPanel.UpdateMicroBuildData (null);
		}

		/// <summary>
		/// The micro build leaves the world data before REMOVE_MICRO_BUILD is sent, so listeners
		/// already see it gone.
		/// </summary>
		void HandleOnDeleteMicroBuild(model.vo.island.MicrobuildData data)
		{
			islandPanel.Clear ();
			microBuildPanel.Clear ();
			
			worldProxy.currentIsland.RemoveMicroBuild(data.id);
			
			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.REMOVE_MICRO_BUILD;
			guivo.microbuildId = data.id;
			SendNotification("guiEvent", guivo);
			islandPanel.gameObject.SetActive(true);
			
			islandPanel.UpdateCurrentMicroBuildData(null);
			microBuildPanel.UpdateMicroBuildData(null);
			modelInfoPanel.UpdateCurrentMicroBuildData(null);
		}
		
		/// <summary>
		/// Opens the blueprint panel for a slot. Entries in modelsAllowed that parse as a category
		/// expand to every model id in that category; other entries are taken as model ids. If an
		/// active, unfinished mission has a BUILD goal on this slot, the list comes from the
		/// required models of all goals of those missions instead. Otherwise, it is the allowed
		/// models the player has unlocked.
		/// </summary>
		void HandleOnShowCurrentSlotModels(model.vo.island.BuildslotData slotData)
		{
			blueprintPanel.currentBuildslotData = slotData;
			blueprintPanel.SetModelVOs(legomodelProxy.GetAllLegoModelVOs());

			var modelsAllowedBuildSlot = new List<string>();
			foreach (string allowedModel in slotData.modelsAllowed)
			{
				var category = BuildslotEnum.ParseCategory(allowedModel);

				if (category != BuildslotEnum.CATEGORY.NONE)
				{
					modelsAllowedBuildSlot.AddRange(legomodelProxy.GetLegoModelGameDataBuildslotCategory(category).Select(d => d.id));
				}
				else
				{
					modelsAllowedBuildSlot.Add(allowedModel);
				}
			}


			// Deferred LINQ query, so it is evaluated again by Count and by the loop below.
			var missions = 
				from m in worldProxy.currentIsland.GetAllMissions()
					where m.isCompleted == false && 
						m.isActive == true && 
						m.goals.Count(g => g.slotId == slotData.id && g.type == GoalEnum.GOALTYPE.BUILD) > 0
						select m;

			var playerModels = legomodelProxy.GetLegoModelGameDatas( playerProxy.GetUnlockedModelIds().ToList() );


			if (missions.Count() > 0)
			{
				var ids = (
					(from m in missions
						from g in m.goals
						select g.modelRequired));

				List<string> missionRequiredModels = new List<string>();
				foreach (var missionrequired in ids)
				{

					var category = BuildslotEnum.ParseCategory(missionrequired);

					if (category != BuildslotEnum.CATEGORY.NONE)
					{
						// Category requirements are cut down to unlocked models; plain model ids
						// are added as they are, whether or not they are unlocked.
						missionRequiredModels.AddRange( legomodelProxy.GetLegoModelGameDataBuildslotCategory(category).Select(d => d.id).Intersect(playerProxy.GetUnlockedModelIds()));
					}
					else
					{
						missionRequiredModels.Add(missionrequired);
					}
				}

				blueprintPanel.modelsSelectable = true;

				var listOfBlueprintsViaMissionsOnly = legomodelProxy.GetLegoModelGameDatas( 
					missionRequiredModels.Distinct().Where( s => s != string.Empty).ToList());

				blueprintPanel.SetBlueprints( listOfBlueprintsViaMissionsOnly, economyProxy.currentBricks, true, playerModels);
			
			} else {
				bool currentSlotBuildOn = slotData.isBuildOn;

				// A built-on slot passes its current model's category to the panel; an empty slot
				// passes NONE.
				ModelEnum.CATEGORY currenSlotModelCategory = slotData.isBuildOn
					? slotData.modelGameData.category
					: ModelEnum.CATEGORY.NONE;

				blueprintPanel.modelsSelectable = true;
				var listAfterNcategoryCheck = legomodelProxy.GetLegoModelGameDatas(modelsAllowedBuildSlot.Intersect(playerProxy.GetUnlockedModelIds()).ToList());

				blueprintPanel.SetBlueprints(listAfterNcategoryCheck, economyProxy.currentBricks, true, currenSlotModelCategory, playerModels);
			}

			backdrop.gameObject.SetActive(true);
		}
	

		/// <summary>
		/// Shows all unlocked models as a read-only list (modelsSelectable false), closing the map
		/// first.
		/// </summary>
		void HandleOnShowBluePrints()
		{
			Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("BlueprintPanel Open", false);

			if (mapPanel.mapVisible) { mapPanel.ShowMap (false, true); }
			islandPanel.HideBuyIslandPanel ();
			backPanel.gameObject.SetActive(false);
			blueprintPanel.modelsSelectable = false;
			blueprintPanel.SetModelVOs(legomodelProxy.GetAllLegoModelVOs());
			blueprintPanel.SetBlueprints(legomodelProxy.GetLegoModelGameDatas(playerProxy.GetUnlockedModelIds()).ToList(), economyProxy.currentBricks, false, legomodelProxy.GetLegoModelGameDatas(playerProxy.GetUnlockedModelIds()).ToList());
			backdrop.gameObject.SetActive(true);
		}

		/// <summary>
		/// Closes the micro build blueprint and asks the controller to start placing the chosen
		/// model; the placement comes back through "moveMicroBuild".
		/// </summary>
		void HandleOnPlaceMicroBuild(string modelId)
		{
			Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("MicroBlueprintPanel Accept", new Dictionary<string, string>() {
				{ "modelId", modelId }
			});
			
			blueprintPanel.gameObject.SetActive(false);
			backdrop.gameObject.SetActive(false);
			
			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.BUILD_MICRO_BUILD;
			guivo.legoModelId = modelId;
			SendNotification("guiEvent", guivo);
		}

		/// <summary>
		/// The tracking event depends on the panel's state: micro builds, then selectable rebuild
		/// lists, then the read-only list. The panels that opening it hid are shown again.
		/// </summary>
		void HandleOnCloseBlueprint ()
		{
			if (blueprintPanel.isShowingMicrobuilds)
			{
				Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("MicroBlueprintPanel Close", false);
			}
			else if(blueprintPanel.modelsSelectable == true)
			{
				Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("Rebuild Model Close", false);
			}
			else
			{
				Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("BlueprintPanel Close", false);
			}

			backdrop.gameObject.SetActive(false);
			islandPanel.gameObject.SetActive(true);
			infoPanel.gameObject.SetActive(true);
			backPanel.gameObject.SetActive(true);
		}

		void HandleOnBuildIcon(string id) { HandleOnAttention(id); }
		void HandleOnRebuildIcon(string slotId) { SendNotification("onRebuildMissionSelected", slotId); }
		void HandleOnRebuildSKUIcon(string slotId) { SendNotification("onRebuildMissionSKUSelected", slotId); }

		/// <summary>
		/// A rebuild mission offers the other models of the slot's SKU that the player owns; an
		/// SKU mission offers the models of the SKU it asks for, at their price.
		/// </summary>
		void ShowBuildMissions(string slotId, bool sku)
		{
			buildMissionsPanel.SetUserEconomy(economyProxy.currentBricks);
			if (sku)
			{
				model.vo.island.GoalData goal = worldProxy.currentIsland.GetOpenMissions().SelectMany(m => m.goals).First(g => g.type == GoalEnum.GOALTYPE.REBUILD_SKU && g.slotId == slotId);
				List<model.vo.legomodel.ModelGameData> models = worldProxy.GetModelDataBySKU(goal.rebuildSKU);
				buildMissionsPanel.Show(models, slotId, models, models.Max(m => m.price));
			}
			else
			{
				// The rebuild branch uses the SKU of the model currently built on the slot.
				string modelId = worldProxy.currentIsland.GetBuildSlotData(slotId).modelGameData.id;
				buildMissionsPanel.ShowRebuild(worldProxy.GetSKUByModelId(modelId), slotId, legomodelProxy.GetLegoModelGameDatas(playerProxy.GetUnlockedModelIds()), modelId);
			}
		}

		/// <summary>
		/// Opening is refused while the map panel is locked, but closing is always allowed. The
		/// backdrop and the back panel are switched in opposite directions.
		/// </summary>
		void HandleOnShowMap (bool show)
		{
			if (show && mapPanel.IsMapPanelLocked())
			{
				return;
			}

			mapPanel.ShowMap (show, true);

			if (blueprintPanel.gameObject.activeSelf)
			{
				blueprintPanel.gameObject.SetActive(false);
			}

			if(show == true)
			{
				islandPanel.HideBuyIslandPanel ();
				backdrop.gameObject.SetActive (true);
				backPanel.gameObject.SetActive (false);
			} else {
				backdrop.gameObject.SetActive (false);
				backPanel.gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// Selecting the current island does nothing. An island that hasn't been bought shows the
		/// buy panel with its price, and "can afford" means bricks ≥ price. For example, 500 bricks
		/// against 800 shows the panel as unaffordable. A bought island is travelled to.
		/// </summary>
		void HandleOnIslandExit (string islandid)
		{
			UnityEngine.Debug.Log("[MainGuiMediator] > HandleOnIslandExit");

			if (islandid == worldProxy.currentIslandId ) { return; }

			var islandData = worldProxy.getIsland (islandid);
			int islandPrice = worldProxy.getIsland (islandid).price;

			bool canAfford = (economyProxy.currentBricks >= islandPrice);
			if ( islandData.isBought == false ) 
			{ 
				mapPanel.ShowMap(false, false);
				blueprintPanel.Hide();
				islandPanel.gameObject.SetActive(true);
				islandPanel.ShowBuyIslandPanel(islandid, canAfford, islandPrice);
				SendNotification("onIslandExitClicked");
			} else {
				GoToIsland (islandid);
			}
		}

		/// <summary>
		/// Marks the island and its exits bought and spends its price. It then calls
		/// HandleOnIslandExit, which now finds isBought set and goes to the island.
		/// </summary>
		void IslandPanel_OnBuyIsland (string islandId)
		{
			Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("Island Bought " + islandId, false);

			worldProxy.getIsland (islandId).isBought = true;
			model.vo.island.ExitData exitToIsland = worldProxy.getIsland(islandId).GetAllExitData().Where(e => e.islandId == islandId).FirstOrDefault();
			if (exitToIsland != null) { exitToIsland.isBought = true; }
			UpdateExitBoughtData(islandId);

			islandPanel.UpdateExitData (worldProxy.currentIsland.GetAllExitData ());

			Facade.RetrieveProxy<model.EconomyProxy> ().UseBricks (worldProxy.getIsland (islandId).price);
			HandleOnIslandExit (islandId);
		}

		/// <summary>
		/// On every island, the first exit leading to islandId is marked bought, so exit data
		/// agrees across all islands, not only the current one.
		/// </summary>
		private void UpdateExitBoughtData (string islandId)
		{
			var islands = worldProxy.GetAllIslandData ();
			foreach (model.vo.island.IslandData islandFrom in islands)
			{
				var currentSceneId = islandFrom.id;
				foreach (model.vo.island.IslandData islandTo in islands)
				{
					var exitsToIsland = islandTo.GetAllExitData ().Where (e => e.islandId == islandId).ToList ();
					if (exitsToIsland.Count () > 0)
					{
						exitsToIsland.First ().isBought = true;
					}
				}
			}
		}

		/// <summary>
		/// The current island is switched before "changeScene" is sent, so handlers of that
		/// notification already see the new island. The game is saved after the scene change has
		/// been requested.
		/// </summary>
		void GoToIsland (string islandid)
		{
			if (islandid == worldProxy.currentIslandId ) { return; }
			backdrop.gameObject.SetActive (false);
			backPanel.gameObject.SetActive (true);
			mapPanel.ShowMap (false, false);
			mapPanel.ShowButtons (true);
			mapPanel.gameObject.SetActive (false);
			worldProxy.SetCurrentIsland (islandid);
			Facade.RetrieveProxy<model.BuildStateProxy>().ResetCameraPositionVO();
			model.vo.ChangeSceneVO changeSceneVO = new model.vo.ChangeSceneVO ();
			changeSceneVO.SceneId = islandid;
			SendNotification ("changeScene", changeSceneVO);
			Facade.RetrieveProxy<model.SaveLoadProxy>().Save();
		}

		void HandleOnClearIcon(string id)
		{
			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.CLEAR_OBSTACLE;
			guivo.obstacleId = id;
			SendNotification("guiEvent", guivo);
		}
		
		/// <summary>
		/// The flag is set only while the SELECT_BUILDSLOT notification is being handled. PureMVC
		/// delivers it synchronously, so changeIslandMode can read it.
		/// </summary>
		void HandleOnAttention (string slotId)
		{
			attentionBubbleClicked = true;
			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.SELECT_BUILDSLOT;
			guivo.buildSlotId = slotId;
			SendNotification("guiEvent", guivo);
			attentionBubbleClicked = false;
		}

		/// <summary>
		/// Recomputes mission and obstacle status from the unlocked models before refreshing the
		/// island panel, because the panel reads the updated data.
		/// </summary>
		public void UpdateCurrentIslandMissionsAndObstacles()
		{
			this.worldProxy.currentIsland.CheckMissionStatus();
			this.worldProxy.currentIsland.CheckObstacleStatus(Facade.RetrieveProxy<model.PlayerProxy>().GetUnlockedModelIds());
			islandPanel.UpdateMissions(GetCurrentMissions());
			islandPanel.UpdateobstacleData(worldProxy.currentIsland.GetAllObstacleData());
			islandPanel.Clear();
		}

		/// <summary>
		/// Builds on the slot set by HandleOnShowCurrentSlotModels; without one, nothing is built.
		/// </summary>
		void HandleOnStartBuildFromBlueprintPanel(string id)
		{
			if ( blueprintPanel == null )
			{
				return;
			}
			if ( blueprintPanel.currentBuildslotData == null )
			{
				return;
			}
			Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("Rebuild Model Accept", new Dictionary<string, string>() {
				{ "modelId", id }
			});

			HandleOnBuild(blueprintPanel.currentBuildslotData.id,id);
		}



		/// <summary>
		/// Panels are hidden before BUILD is sent, so the island GUI is gone while the controller
		/// changes scenes.
		/// </summary>
		void HandleOnBuild(string slotId, string modelId)
		{

			HideAllIslandPanelsFromModelBuilderScene ();

			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.BUILD;
			guivo.buildSlotId = slotId;
			guivo.legoModelId = modelId;
			
			SendNotification("guiEvent", guivo);

		}

		public void HideAllIslandPanelsFromModelBuilderScene()
		{
			blueprintPanel.gameObject.SetActive(false);
			backdrop.gameObject.SetActive(false);

			microBuildPanel.gameObject.SetActive(false);
			islandPanel.gameObject.SetActive(false);
			mapPanel.gameObject.SetActive(false);
		}

		void HandleOnAcceptClearDone(string obsId)
		{
			worldProxy.currentIsland.SetObstacleCleared(obsId);

			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.CLEAR_OBSTACLE_ACCEPT;
			guivo.obstacleId = obsId;
			
			SendNotification("guiEvent", guivo);
		}

		/// <summary>
		/// HarvestBuildSlot returns the amount collected, which goes out with "brick_reward" tagged
		/// with the slot.
		/// </summary>
		void HandleOnCollectYield(string slotId)
		{
			model.vo.RewardVO rewardVO = new model.vo.RewardVO();
			rewardVO.type = model.vo.RewardVO.SPAWN_TYPE.BUILDSLOT;
			rewardVO.id = slotId;
			rewardVO.amount = worldProxy.currentIsland.HarvestBuildSlot(slotId);
			
			SendNotification("brick_reward",  rewardVO);
		}

		void HandleOnShowClearWindow (bool active)
		{
			backdrop.gameObject.SetActive(active);
		}

		void HandleOnNeedBubble (string slotId, string modelId)
		{
			Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("MicroBuild Mission", false);

			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.BUILD_MICRO_BUILD;
			guivo.legoModelId = modelId;
			guivo.buildSlotId = slotId;
			
			SendNotification("guiEvent", guivo);
		}

		void HandleOnShowReward(string id) {
			guiCamera3D.enabled = true;
			achivementPanel3D.gameObject.SetActive(true);
		}

		/// <summary>
		/// Mission data comes from the current island first, then from the unawarded missions.
		/// Brick rewards need nothing here. Blueprint rewards are marked as awarded and flash the
		/// micro build button when their first model is a micro build. Mission and obstacle status
		/// are then recomputed, as in UpdateCurrentIslandMissionsAndObstacles.
		/// </summary>
		void HandleOnCollectReward(string id)
		{
			guiCamera3D.enabled = true;
			achivementPanel3D.gameObject.SetActive(false);
			model.vo.island.MissionData data = (worldProxy.currentIsland.HasMissionData(id)) ? worldProxy.currentIsland.GetMissionData(id) : worldProxy.GetUnawardedMission(id);
			if(data == null || data.rewards == null) {
				Debug.LogError("MissionData was null in HandleOnCollectReward "+id);
				return;
			}


			foreach (var reward in data.rewards)
			{
				switch (reward.type)
				{
					case RewardEnum.REWARDTYPE.BRICKS:
						break;
					case RewardEnum.REWARDTYPE.BLUEPRINT:
						var modelGameData = legomodelProxy.GetLegoModelGameData(reward.modelId[0]);
						if ( modelGameData.category == ModelEnum.CATEGORY.MICROBUILD )
						{
							microBuildPanel.FlashButton();
						}
						reward.hasBeenAwarded = true;
						break;
				}
			}
				
			worldProxy.currentIsland.CheckMissionStatus();
			worldProxy.currentIsland.CheckObstacleStatus(Facade.RetrieveProxy<model.PlayerProxy>().GetUnlockedModelIds());
			islandPanel.UpdateMissions(GetCurrentMissions());
			islandPanel.UpdateobstacleData(worldProxy.currentIsland.GetAllObstacleData());
			islandPanel.Clear();
		}

		public void OnSingleSKURewardAnimationDone()
		{
			infoPanel.FlashBlueprintButton();
		}

		public bool IsLoaderPanelShown()
		{
			return this.loaderPanel.isActiveAndEnabled;
		}

		/// <summary>
		/// Closes the map if it is open; otherwise BACK is passed to the controller.
		/// </summary>
		void HandleOnNavigateBack()
		{
			if (mapPanel.mapVisible)
			{
				mapPanel.ShowMap(false, true);
				backdrop.gameObject.SetActive(false);
				backPanel.gameObject.SetActive(true);
			} else {
				model.vo.GuiVO guivo = new model.vo.GuiVO();
				guivo.type = model.vo.GuiVO.GUI_TYPE.BACK;
				
				SendNotification("guiEvent", guivo);
			}
		}

		/// <summary>
		/// Swaps the model info panel for the slot's blueprint list.
		/// </summary>
		void HandleOnClear(model.vo.island.BuildslotData slotData)
		{
			Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("Rebuild Model Open", false);
			modelInfoPanel.gameObject.SetActive(false);
			HandleOnShowCurrentSlotModels(slotData);
		}

		void HandleOnStartMove(model.vo.island.BuildslotData slotData)
		{
			Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("Start Vehicle", false);
			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.START_MOVE;
			guivo.buildSlotId = slotData.id;
			
			SendNotification("guiEvent", guivo);
		}

		/// <summary>
		/// Hides the same panels as HideAllIslandPanelsFromModelBuilderScene before REPAIR is sent,
		/// passing the slot and the model built on it.
		/// </summary>
		void HandleOnRepair(model.vo.island.BuildslotData slotData)
		{
			Facade.RetrieveProxy<model.TrackingProxy>().TrackEvent("Repair Mission", false);

			blueprintPanel.gameObject.SetActive(false);
			backdrop.gameObject.SetActive(false);
			microBuildPanel.gameObject.SetActive(false);
			islandPanel.gameObject.SetActive(false);
			mapPanel.gameObject.SetActive(false);

			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.REPAIR;
			guivo.buildSlotId = slotData.id;
			guivo.legoModelId = slotData.modelGameData.id;
			SendNotification("guiEvent", guivo);
		}

		void HandleOnContinueButtonPress ()
		{
			model.vo.GuiVO guivo = new model.vo.GuiVO();
			guivo.type = model.vo.GuiVO.GUI_TYPE.CONTINUE;
			SendNotification("guiEvent", guivo);
		}
		
		void HandleOnEndpointSettingsReady ()
		{
			Facade.RetrieveProxy<model.SitemapAndLoginProxy>().LoadSitemapData();
		}


		List<model.vo.island.MissionData> GetCurrentMissions ()
		{
			return worldProxy.GetCurrentIslandMissions();
		}

		/// <summary>
		/// True only during HandleOnAttention's notification; read by changeIslandMode in MODEL
		/// mode.
		/// </summary>
		bool attentionBubbleClicked = false;
		
		Camera guiCamera3D;

		model.WorldProxy worldProxy;
		model.EconomyProxy economyProxy;
		model.LegoModelProxy legomodelProxy;
		model.PlayerProxy playerProxy;
		model.NavigationProxy navigationProxy;
		
		MainGui mainGui;
		MicroBuildPanel microBuildPanel;
		ModelInfoPanel modelInfoPanel;
		IslandPanel islandPanel;
		InfoPanel infoPanel;
		BlueprintPanel blueprintPanel;
		BackPanel backPanel;
		Backdrop backdrop;
		BuildModePanel buildModePanel;
		AchivementPanel achivementPanel;
		LoaderPanel loaderPanel;
		LoaderPanel3D loaderPanel3D;
		AchivementPanel3D achivementPanel3D;
		MapPanel mapPanel;
		BuyIslandPanel buyIslandPanel;
		BuildMissionsPanel buildMissionsPanel;
		
		/// <summary>
		/// Delegate shapes matching the event handlers used by the panels wired in OnRegister.
		/// </summary>
		public delegate void GuiEvent ();
		public delegate void GuiEventId (string id);
		public delegate void GuiEventBool (bool value);
		public delegate void GuiEventFloat (float value);
		public delegate void BuildSlotEvent (model.vo.island.BuildslotData slotData);
		public delegate void BuildSlotBuildEvent (string slotId, string modelId);

		private UICamera mainCamera;
	}
}

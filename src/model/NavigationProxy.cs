/*
 * Switches scenes through a chain of callbacks. LoadScene resets the stage flags and removes the
 * current mediator, then asks the CoroutineGameObject helper to unload unused assets. Next it
 * loads the Unity scene named in the sitemap, and a mediator created by reflection is registered
 * for the scene root. After that, models, sounds and bricks start loading. Each of those sets its
 * flag and calls OnSceneDataLoaded, which sends onSceneLoadComplete once all three are set.
 * SetNavigationData must supply the sitemap before LoadScene, and every handler detaches itself
 * when it fires.
 */
namespace model {
	using PureMVC.Patterns;
	using PureMVC.Interfaces;

	using UnityEngine;
	using System;

	using utils;
	using vo;
	using vo.legomodel;

	using System.Linq;
	using System.Xml.Linq;
	using System.Collections.Generic;

	public class NavigationProxy : Proxy, IProxy {
		
		public new const string NAME = "NavigationProxy";

		string previousSceneId = string.Empty;
		string currentSceneId = string.Empty;
		string currentMediator = string.Empty;

		private GameObject coroutineGameObject;
		/// <summary>
		/// Helper component that carries the scene-load, progress and asset-unload events this
		/// class subscribes to.
		/// </summary>
		private CoroutineGameObject checkLevelHelper;

		XDocument nav;

		bool sceneSoundsLoaded;
		bool sceneModelsLoaded;
		bool sceneBricksLoaded;

        /// <summary>
        /// Ids of models still to load for the current scene, which HandleModelAssetLoaded checks
        /// after each model arrives.
        /// </summary>
        List<string> currentRequiredModels = new List<string>();

		LegoModelProxy legoModelProxy;

		//Progress Helpers
        float progressLoadEmptyScene = 0;
        float progressLoadNextScene = 0;
		float progressLoadSounds = 0;
		float progressLoadBricks = 0;


		public NavigationProxy() : base(NAME) {
			coroutineGameObject = new GameObject();
			coroutineGameObject.name = "_coroutineGameObject";
			checkLevelHelper = coroutineGameObject.AddComponent<CoroutineGameObject>();
		}

		/// <summary>
		/// Weighted sum of the stage progress values. Example: empty scene 1, next scene 1, models
		/// at 0.5 from LegoModelProxy, bricks 0 and sounds 0.5 give 0.05 + 0.15 + 0.3 + 0 + 0.05 =
		/// 0.55. Before LegoModelProxy is fetched, the model term counts as 0.
		/// </summary>
		public float GetLoadProgress () {
            //5% for EmptyScene loading, 15% for new scene loading, 60% for model files loading, 10% bricks loading 10% sound loading
			return progressLoadEmptyScene * 0.05f + progressLoadNextScene * 0.15f + (sceneModelsLoaded ? 1f : legoModelProxy != null ? legoModelProxy.GetLoadProgress() : 0f) * 0.6f + progressLoadBricks * 0.1f + progressLoadSounds * 0.1f;
		}

		public void SetNavigationData (XDocument sitemap) {
			nav = sitemap;
		}

		// LOAD AND LAUNCH SCENE

		public void LoadScene (string sceneId) {
			// Brick progress is not reset here; LoadRequiredBricks resets it when the brick stage
			// starts.
			progressLoadEmptyScene = 0;
			progressLoadNextScene = 0;
			progressLoadSounds = 0;
			sceneModelsLoaded = false;
			sceneSoundsLoaded = false;
			sceneBricksLoaded = false;
			previousSceneId = currentSceneId;
			Debug.Log("[NavigationProxy] > LoadScene > " + sceneId);
			currentSceneId = sceneId;
			SendNotification("onSceneLoadStart");
			if (legoModelProxy == null)
			{
			    // Fetched lazily on the first scene load and cached for later loads.
			    legoModelProxy = Facade.RetrieveProxy<LegoModelProxy>(LegoModelProxy.NAME);
			}
			TearDownScene();
			// Called directly, so the chain moves straight on to unloading unused assets. The
			// unsubscriptions inside it are then no-ops.
			OnEmptySceneLoadComplete();
		}

		private void OnEmptySceneLoadProgress(float progress)
		{
            progressLoadEmptyScene = progress;
		}

		private void OnEmptySceneLoadComplete()
		{
            progressLoadEmptyScene = 1;
            checkLevelHelper.OnSceneLoaded -= OnEmptySceneLoadComplete;
            checkLevelHelper.OnSceneLoadProgress -= OnEmptySceneLoadProgress;

            checkLevelHelper.OnAssetsUnloaded += OnUnusedAssetsUnloaded;
            checkLevelHelper.UnloadUnusedAssets();
		}

        private void OnUnusedAssetsUnloaded()
        {
            checkLevelHelper.OnAssetsUnloaded -= OnUnusedAssetsUnloaded;
            // An id that is not in the sitemap ends the chain here. GetNodeById has already
            // reported it, and onSceneLoadComplete is not sent.
            XElement currentScene = GetNodeById(currentSceneId);
            if (currentScene == null) {
                return;
            }
            string sceneName = currentScene.Attribute("scene-name").Value;

            TrackingProxy trackingProxy = Facade.RetrieveProxy<TrackingProxy>();
            trackingProxy.TrackEvent("Level Loaded " + sceneName, false);

            checkLevelHelper.LoadScene(sceneName);
            checkLevelHelper.OnSceneLoaded += OnSceneLoadComplete;
            checkLevelHelper.OnSceneLoadProgress += OnSceneLoadProgress;
        }

		private void OnSceneLoadProgress(float progress)
		{
            progressLoadNextScene = progress;
		}

		private void OnSceneLoadComplete() {
            progressLoadNextScene = 1;
			checkLevelHelper.OnSceneLoaded -= OnSceneLoadComplete;
			checkLevelHelper.OnSceneLoadProgress -= OnSceneLoadProgress;

			XElement currentScene = GetNodeById(currentSceneId);

            if (currentScene == null) {
                return;
            }

			string viewClassName = currentScene.Attribute("view-class").Value;
			string mediatorClassName = currentScene.Attribute("mediator-class").Value;
			string rootName = currentScene.Attribute("root-name").Value;

			GameObject sceneRoot = GameObject.Find(rootName);

			//get view component of the scene root
			Component viewComponent = sceneRoot.GetComponent(viewClassName);
			if (viewComponent == null) Debug.LogError("NavigationProxy >> No script attached to root GameObject - Framework is now disconnected");
			else Debug.LogWarning("NavigationProxy >> GameObject already has a script component attached: " + viewComponent + ". Framework assuming correctness and did not add the component");

			//make a mediator for this view component
			Type mediatorType = Type.GetType(mediatorClassName);
			// The mediator type is resolved by name, and its constructor receives the scene root
			// GameObject. The mediator name is kept so TearDownScene can remove it on the next
			// load.
			Mediator mediator = Activator.CreateInstance(mediatorType, new object[] { sceneRoot }) as Mediator;
			currentMediator = mediator.MediatorName;
			Facade.RegisterMediator(mediator);

			// Check to see if a start island needs to be set
			if(Config.START_ISLAND != null)
			{
				WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>();
				worldProxy.SetCurrentIsland(Config.START_ISLAND);
				Config.START_ISLAND = null;
			}

			SendNotification("onSceneChanged");

			LoadRequiredModels(viewClassName);
			LoadRequiredSounds(viewClassName);
			LoadRequiredBricks(viewClassName);
		}

		private void OnSceneDataLoaded()
        {
			// Each stage sets its own flag before calling here, so only the last of the three
			// stages sends the notification.
			if (sceneSoundsLoaded && sceneModelsLoaded && sceneBricksLoaded) {
			    SendNotification("onSceneLoadComplete", new SceneDataVO { XMLData = new XDocument(GetNodeById(currentSceneId)) });
            }
		}
		
		/* LOAD SOUNDS */
		private void LoadRequiredSounds (string viewname) {
			// Only the Island view loads sounds: its music and ambience clips. Any other view, or
			// an island view without a current island, marks sounds as done at once.
			if (viewname == "Island")
			{
				string islandId = (Facade.RetrieveProxy(WorldProxy.NAME) as WorldProxy).currentIslandId;
				
				// On an Island view with no current island there are no island sounds to load.
				if (islandId != string.Empty)
				{
					Scripts.Core.helpers.ResourceLoader.Instance.OnQueueEmpty += OnSoundResourcesLoaded;
					Scripts.Core.helpers.ResourceLoader.Instance.OnFileLoaded += OnSoundLoaded;					

					string[] ids = { view.components.sound.SoundNames.GetIslandMusicName(islandId), view.components.sound.SoundNames.GetIslandAmbienceName(islandId) };
					Scripts.Core.helpers.ResourceLoader.Instance.LoadResources(ids, new string[]{ "Sound/" + view.components.sound.SoundNames.GetIslandMusicName(islandId), "Sound/" + view.components.sound.SoundNames.GetIslandAmbienceName(islandId) });
				}
				else
				{
					OnSoundResourcesLoaded();
				}
			}
			else
			{
				OnSoundResourcesLoaded();
			}
		}

		private void OnSoundLoaded(string id, UnityEngine.Object sound)
        {
			// The two clips add 0.5 each, so progress reaches 1 when both have arrived.
			progressLoadSounds += 0.5f;

			string islandId = (Facade.RetrieveProxy(WorldProxy.NAME) as WorldProxy).currentIslandId;

			// A clip whose id matches the island's music name is stored as music, and any other id
			// as ambience. Clips already in SoundManager are not added again.
			string type = (id == view.components.sound.SoundNames.GetIslandMusicName(islandId)) ? "music": "ambience";
			if(!view.components.sound.SoundManager.instance.HasSound(id))
			{
				view.components.sound.SoundManager.instance.AddSound(id, sound as AudioClip, type);
			}
		}

		private void OnSoundResourcesLoaded()
		{
			progressLoadSounds = 1f;

			Scripts.Core.helpers.ResourceLoader.Instance.OnQueueEmpty -= OnSoundResourcesLoaded;
			Scripts.Core.helpers.ResourceLoader.Instance.OnFileLoaded -= OnSoundLoaded;

			sceneSoundsLoaded = true;
			OnSceneDataLoaded();
		}

		/* LOAD RESOURCES e.g. LegoModelVO */
		private void LoadRequiredModels (string viewname) {
			Debug.Log("LoadRequiredModels for " + viewname);

			// The Island view needs the island's models plus each required obstacle model the
			// player owns. ModelBuilder needs the model being built, replaced by the debug model
			// in editor tests.
			currentRequiredModels = new List<string>();
			WorldProxy worldProxy = Facade.RetrieveProxy<WorldProxy>(WorldProxy.NAME);
			if (viewname == "Island") {
				currentRequiredModels.AddRange(worldProxy.GetCurrentModelsRequired());
                PlayerProxy playerProxy = Facade.RetrieveProxy<PlayerProxy>();
			    for (int i = 0; i < ObstacleEnum.MODEL_REQUIRED.Count; ++i)
			    {
                    if (playerProxy.HasModel(ObstacleEnum.MODEL_REQUIRED[i]))
                    {
			            currentRequiredModels.Add(ObstacleEnum.MODEL_REQUIRED[i]);
                    }
			    }
			} else if (viewname == "ModelBuilder") {
				BuildStateProxy buildStateProxy = Facade.RetrieveProxy<BuildStateProxy>(BuildStateProxy.NAME);
				currentRequiredModels.Add(buildStateProxy.currentModelId);
				if (Config.isEditorTest && Config.DEBUG_MODEL != null) {
					currentRequiredModels = new List<string>{ Config.DEBUG_MODEL };
				}
			}

			// Unloading runs on the full list first, so the models this scene still needs keep
			// their assets.
			legoModelProxy.RemoveLegoModelVOs(currentRequiredModels);

			// Only models not yet in the store remain. With none left, or with all of them already
			// present, the model stage completes at once.
			currentRequiredModels = currentRequiredModels.Where(id => legoModelProxy.HasModel(id) == false).ToList();

			if (currentRequiredModels.Count() > 0 && !legoModelProxy.HasModels(currentRequiredModels.ToArray())) {
				legoModelProxy.OnAssetLoaded += HandleModelAssetLoaded;
				legoModelProxy.LoadModels(currentRequiredModels.Distinct().ToArray());
			} else {
				OnModelsRequiredLoaded();
			}
		}

		private void LoadRequiredBricks (string viewname) {
			progressLoadBricks = 0f;
			if (viewname == "ModelBuilder") {
				BuildStateProxy buildStateProxy = Facade.RetrieveProxy<BuildStateProxy>(BuildStateProxy.NAME);
				// Bricks load only for ModelBuilder, and the handler detaches itself when the
				// bricks arrive.
				ModelResourceLoader.Instance.OnAllBricksLoaded += HandleModelBricksLoaded;
				ModelResourceLoader.Instance.LoadBricks(buildStateProxy.currentModelId);
			} else {
				OnBricksRequiredLoaded();
			}
		}

		void HandleModelBricksLoaded () {
			ModelResourceLoader.Instance.OnAllBricksLoaded -= HandleModelBricksLoaded;
			OnBricksRequiredLoaded();
		}

		private void OnBricksRequiredLoaded() {
			progressLoadBricks = 1f;
			sceneBricksLoaded = true;
			OnSceneDataLoaded();
		}

		void HandleModelAssetLoaded (string id, LegoModelVO model) {
			// Completes as soon as the island-view prebuilds exist for every required id. This can
			// happen before the whole LegoModelProxy queue has finished.
			if (legoModelProxy.HasAssetsForIslandView(currentRequiredModels.ToArray())) {
				legoModelProxy.OnAssetLoaded -= HandleModelAssetLoaded;
				OnModelsRequiredLoaded();
			}
		}

		private void OnModelsRequiredLoaded() {			
			sceneModelsLoaded = true;
			SendNotification("onSceneModelsLoaded");
			OnSceneDataLoaded();
		}

		//Tears down the scene
		private void TearDownScene() {
			// Nothing is torn down until a mediator has been registered by an earlier load.
			if(!currentMediator.Equals(string.Empty)) {
				SceneTearDownVO vo = new SceneTearDownVO();
				vo.sceneId = currentSceneId;
				SendNotification("teardownScene", vo);
				Facade.RemoveMediator(currentMediator);
			}
		}

		public string GetCurrentScene() {
			return currentSceneId;
		}

		public string GetPreviousScene() {
			return previousSceneId;
		}

		public XElement GetNodeById(string id) {
			// Matches scene elements anywhere in the sitemap whose id attribute equals the given
			// id. When there is no match, it logs, sends an alert and returns null. When several
			// match, it warns and returns the first in document order.
			IEnumerable<XElement> sceneNodes = from elements in nav.Root.Descendants("scene") where (string)elements.Attribute("id") == id select elements;

			if (sceneNodes.Count() == 0) {
				Debug.LogError("NavigationProxy >> No element found in tree with id: " + id);
				SendNotification("alert", new AlertVO("NavigationProxy >> No element found in tree with id: " + id));
				return null;
			} else if (sceneNodes.Count() > 1) {
				Debug.LogWarning("NavigationProxy >> Multiple elements found in tree with id: " + id + ", returning the first occurance");
			}

			return sceneNodes.First();
		}
	}
}

/*
 * Keeps the catalogue of Lego models in the shared ModelResources store and loads model assets one
 * id at a time. The constructor registers three obstacle prefabs, all materials and two decoration
 * textures. SetModelSettings and SetMicrobuildMission parse settings XML into game data and
 * mission lists. LoadModels fills a queue, and LoadNextModel hands the front id to LoadModel.
 * Completion runs through HandleOnModelReady or onLoadComplete, which raises OnAssetLoaded and
 * pulls the next id until the queue is empty and isLoading is cleared. Most getters delegate to
 * ModelResources. GetLoadProgress combines the queue length with ExternalFileLoader's progress on
 * its current file.
 */
namespace model {
	using PureMVC.Patterns;
	using PureMVC.Interfaces;

	using utils;
	using model.vo;
	using model.vo.legomodel;

	using UnityEngine;

	using System.Linq;
	using System.Xml.Linq;
	using System.Collections.Generic;

	public class LegoModelProxy : Proxy, IProxy {

		public new const string NAME = "LegoModelProxy";
		public static bool LOAD_ASYNC = false;

		public delegate void AssetLoadedHandler(string id, LegoModelVO model);
		public event AssetLoadedHandler OnAssetLoaded;

		private Dictionary<int, string> modelLoadId = new Dictionary<int, string>();
		private Dictionary<int, string> bricksLoadId = new Dictionary<int, string>();

		private IEnumerable<string> brickpackageIds;
		/// <summary>
		/// Ids still waiting to load. LoadNextModel takes from the front, so models load in the
		/// order passed to LoadModels.
		/// </summary>
		private List<string> filesToLoadIds = new List<string>();
		private bool isLoading = false;
		/// <summary>
		/// Total number of ids in the current LoadModels call. Because it is a float, the division
		/// in GetLoadProgress is not truncated.
		/// </summary>
		private float filesToLoad;

		/// <summary>
		/// Parsed entries in document order. GetModelGameData returns this same list object, so
		/// callers see it change when SetModelSettings clears and refills it.
		/// </summary>
		private List<ModelGameData> _allModelData = new List<ModelGameData>();

		private ModelResources modelRessources;

        private DynamicMissionData dynamicMissions;

		/// <summary>
		/// Each obstacle prefab is instantiated once and kept across scene loads by
		/// DontDestroyOnLoad. It is then deactivated so it stays hidden. The same object serves as
		/// both the normal and the low prebuild, and it is registered both as a prebuild and as a
		/// VO under the id given to LegoModelVO.
		/// </summary>
		public LegoModelProxy() : base(NAME) {
			modelRessources = ModelResources.Instance;
			// HandleOnModelReady runs whenever ModelResources reports a ready model, so each
			// report also advances the load queue.
			modelRessources.OnModelReady += HandleOnModelReady;
            LegoModelVO legoModelVO = new LegoModelVO("Grass");
			legoModelVO.prebuildModelLow = legoModelVO.prebuildModel = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Obstacles/Obstacle_Grass"));
			Object.DontDestroyOnLoad(legoModelVO.prebuildModel);
			legoModelVO.prebuildModel.SetActive(false);
			modelRessources.AddPreBuild(legoModelVO.id, legoModelVO.prebuildModel);
	        modelRessources.AddLegoModelVO(legoModelVO);
	        legoModelVO = new LegoModelVO("Rubble");
	        legoModelVO.prebuildModelLow = legoModelVO.prebuildModel = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Obstacles/Obstacle_Rubble"));
			Object.DontDestroyOnLoad(legoModelVO.prebuildModel);
			legoModelVO.prebuildModel.SetActive(false);
	       	modelRessources.AddPreBuild(legoModelVO.id, legoModelVO.prebuildModel);
	        modelRessources.AddLegoModelVO(legoModelVO);
            legoModelVO = new LegoModelVO("Rock");
            legoModelVO.prebuildModelLow = legoModelVO.prebuildModel = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Obstacles/Obstacle_Rock"));
            Object.DontDestroyOnLoad(legoModelVO.prebuildModel);
			legoModelVO.prebuildModel.SetActive(false);
	       	modelRessources.AddPreBuild(legoModelVO.id, legoModelVO.prebuildModel);
	        modelRessources.AddLegoModelVO(legoModelVO);

	        AddMaterials();
	        AddDefaultDecorations();
		}

		public List<ModelGameData> GetModelGameData() {
			return _allModelData;
		}

		/// <summary>
		/// Replaces the whole list, and each model element becomes one ModelGameData that is also
		/// stored in ModelResources under its id. Missing attributes fall back to defaults: price
		/// and speed 0, yield time and yield max -1, category none, buildslot category ANY, and
		/// empty auto-give and sku. The baseplate id defaults to the model's own id. An element
		/// without an id attribute throws when Value is read, and a non-integer number throws from
		/// int.Parse.
		/// </summary>
		public void SetModelSettings(XElement settings) {
			_allModelData.Clear();
			var models = settings.Descendants(@"model").ToArray();
			foreach (var element in models) {
				var id = element.Attribute(@"id").Value;
				var modelGameData = new ModelGameData();
				modelGameData.id = element.Attribute(@"id").Value;
				modelGameData.price = int.Parse(element.AttributeValueOrDefault(@"price", @"0"));
				modelGameData.speed = int.Parse(element.AttributeValueOrDefault(@"speed", @"0"));
				modelGameData.yieldTime = int.Parse(element.AttributeValueOrDefault(@"yield-time", @"-1"));
				modelGameData.yieldMax = int.Parse(element.AttributeValueOrDefault(@"yield-max", @"-1"));
				modelGameData.category = ModelEnum.ParseCategory(element.AttributeValueOrDefault(@"category", @"none"));
				modelGameData.buildslotCategory = BuildslotEnum.ParseCategory(element.AttributeValueOrDefault(@"buildslot-category", @"ANY"));
				modelGameData.autoGive = element.AttributeValueOrDefault(@"auto-give", string.Empty);
				modelGameData.sku = element.AttributeValueOrDefault(@"sku-id", string.Empty);
				modelGameData.baseplateId = element.AttributeValueOrDefault(@"baseplate-id", modelGameData.id);
				modelGameData.vehicleClass = VehicleEnum.ParseVehicleClass(element.AttributeValueOrDefault(@"vehicle-class"));
				modelGameData.unlockable = element.AttributeValueAsBoolean(@"unlockable", false);
				_allModelData.Add(modelGameData);
				modelRessources.AddModelGameData(id, modelGameData);
			}
		}

        /// <summary>
        /// Each call creates a new DynamicMissionData, so earlier missions are dropped. Every
        /// mission id maps to its comma-separated microbuild list. GetMicrobuildMission depends on
        /// this having run, because dynamicMissions starts out null.
        /// </summary>
        public void SetMicrobuildMission(XElement settings) {
            dynamicMissions = new DynamicMissionData();
            var missions = settings.Descendants(@"mission").ToArray();
            foreach (var element in missions) {
                string id = element.Attribute(@"id").Value;
                var missionMicrobuilds = CommaSeparator.AsStringArray(element.AttributeValueOrDefault(@"microbuilds")).ToList();
                dynamicMissions.AddMicrobuildMissions(id, missionMicrobuilds);
            }
        }

        public List<string> GetMicrobuildMission(string modelId) {
            return dynamicMissions.GetMicrobuildMissions(modelId);
        }

		/// <summary>
		/// Finished files plus the fraction of the file in flight, divided by the total. Example: 4
		/// ids with 2 still queued and ExternalFileLoader at 0.25 gives (4 - 2 - 0.75) / 4 =
		/// 0.3125. When ExternalFileLoader is idle, the in-flight term is 0 and the result is (4 -
		/// 2) / 4 = 0.5. When no load is running, the result is 0.
		/// </summary>
		public float GetLoadProgress () {
			return isLoading 
			? (filesToLoad - filesToLoadIds.Count - (1f - (ExternalFileLoader.Instance.isLoading ? ExternalFileLoader.Instance.currentFileProgress : 1f))) / filesToLoad 
			: 0;
		}

		/// <summary>
		/// An empty array sets isLoading, and LoadNextModel clears it at once. GetLoadProgress
		/// therefore never divides by a zero filesToLoad after this call.
		/// </summary>
		public void LoadModels(string[] ids) {
			Debug.Log(@"Load Models: " + string.Join(@",", ids));
			filesToLoad = ids.Length;
			filesToLoadIds = ids.ToList();
			isLoading = true;
			LoadNextModel ();
		}

		/// <summary>
		/// The chain continues because onLoadComplete calls back here after every model. It stops
		/// by clearing isLoading once no ids remain.
		/// </summary>
		private void LoadNextModel () {
			if (filesToLoadIds.Count > 0) {
				string id = filesToLoadIds[0];
				filesToLoadIds.RemoveAt(0);
				LoadModel(id);
			} else {
				isLoading = false;
			}
		}

		/// <summary>
		/// A model already in the store completes inside this call, so a run of cached ids unwinds
		/// as nested calls. Otherwise the handler subscribed here removes itself on its first
		/// event, so each resource load is answered once.
		/// </summary>
		public void LoadModel (string id) {
			if (!modelRessources.HasModel(id)) {
				ModelResourceLoader.Instance.OnAllModelResourcesLoaded += HandleAllModelResourcesLoaded;
				ModelResourceLoader.Instance.LoadResources(id);
			} else {
				onLoadComplete(id);
			}
		}

		/// <summary>
		/// Builds the VO from the freshly loaded resources, then reports it through the same path
		/// as ModelResources' own ready event.
		/// </summary>
		void HandleAllModelResourcesLoaded (string id) {
			ModelResourceLoader.Instance.OnAllModelResourcesLoaded -= HandleAllModelResourcesLoaded;
			HandleOnModelReady(id, ModelResources.Instance.BuildLegoModelVO(id));
		}

		/* Check if LegoModelVO exist */

		public bool HasModel (string id) {
			return modelRessources.HasModel(id);
		}

		public bool HasAssetsForIslandView (string[] ids) {
			return modelRessources.HasPrebuilds(ids);
		}

		public bool HasModels (string[] ids) {
			return modelRessources.HasModels(ids);
		}

		// Called from ModelResources
		void HandleOnModelReady (string id, LegoModelVO model) {
			// The notification carries the VO looked up in the store by id, not the model
			// argument.
			SendNotification("onLegoModelLoaded", modelRessources.GetLegoModelVO(id));
			onLoadComplete(id);
		}

		void onLoadComplete (string id) {
			// Listeners receive the stored VO before the next queued id starts loading.
			if (OnAssetLoaded != null) {
				OnAssetLoaded(id, modelRessources.GetLegoModelVO(id));
			}
			LoadNextModel();
		}

		/* Clean up */

		public void RemoveLegoModelVOs (List<string> except) {
			// The obstacle models made in the constructor stay for the whole game. A notification
			// goes out for each removed id with a VO that holds only its id, as its assets are gone.
			List<string> removedAssets = modelRessources.RemoveLegoModelAssetsExcept(except.Union(ObstacleEnum.ALL_OBSTACLES).ToList());
			// Each removed id is notified with a new VO built from the id alone.
			foreach (string id in removedAssets) {
				SendNotification("onLegoModelUnLoaded", new LegoModelVO(id));
			}
		}

		/* Get LegoModelVO */

		public Dictionary<string, LegoModelVO> GetAllLegoModelVOs () {
			return modelRessources.GetAllLegoModelVOs();
		}

		/// <summary>
		/// Returns one entry per id, in the same order and with duplicates kept. No entry is
		/// rebuilt.
		/// </summary>
		public List<LegoModelVO> GetLegoModelVOs (string[] ids) {
			var models = new List<LegoModelVO>();
			for (int i = 0; i < ids.Length; i++) {
				models.Add(GetLegoModelVO(ids[i]));
			}
			return models;
		}

		public LegoModelVO GetLegoModelVO (string id, bool forceRebuild = false) {
			// With forceRebuild, a fresh VO is built from the loaded resources instead of the
			// stored one being returned.
			if (forceRebuild) return modelRessources.BuildLegoModelVO(id);
			return modelRessources.GetLegoModelVO(id);
		}

		/* Get LegoModelGameData */

		public List<ModelGameData> GetLegoModelGameDatas (List<string> ids) {
			// One result per id, in the order given.
			return ids.Select(id => modelRessources.GetModelGameData(id)).ToList();
		}

		public Dictionary<string, ModelGameData> GetAllLegoModelGameData () {
			return modelRessources.GetAllModelGameData();
		}

		/// <summary>
		/// Filters every stored game data entry by category. The order follows the store's
		/// dictionary enumeration.
		/// </summary>
		public List<ModelGameData> GetLegoModelGameDataCategory (ModelEnum.CATEGORY category) {
			return modelRessources.GetAllModelGameData()
				.Where(v => v.Value.category == category)
				.Select(v => v.Value)
				.ToList();
		}

		public List<ModelGameData> GetLegoModelGameDataBuildslotCategory(BuildslotEnum.CATEGORY category) {
			return modelRessources.GetAllModelGameData()
				.Where(v => v.Value.buildslotCategory == category)
				.Select(v => v.Value)
				.ToList();
		}

		public ModelGameData GetLegoModelGameData (string id) {
			return modelRessources.GetModelGameData(id);
		}

        public List<ModelGameData> GetAutoGive(string modelId) {
            return modelRessources.GetAutoGive(modelId);
        }

		private void AddDefaultDecorations () {
	     	modelRessources.AddDecoration("603159", Resources.Load("Decorations/decoration_603159") as Texture2D);
	     	modelRessources.AddDecoration("groundshadow", Resources.Load("Decorations/groundshadow") as Texture2D);
	     }

	     /// <summary>
	     /// Gathers every Material from both Resources folders into one list and registers each
	     /// under its asset name.
	     /// </summary>
	     private void AddMaterials () {
			var materials = Resources.LoadAll("Materials", typeof(Material)).ToList();
			materials.AddRange(Resources.LoadAll("Shaders/Devshaders", typeof(Material)).ToList());
			var length = materials.Count;
			for (var i = 0; i < length; i++) {
				var mat = materials[i] as Material;
				modelRessources.AddMaterial(mat.name, mat);
			}
		}
	}
}

/*
 * Holds every loaded model asset in string-keyed dictionaries on a persistent singleton and
 * assembles them into LegoModelVO objects. Loaders call the Add methods. Most of them keep the
 * first value for an id, AddBrick replaces it, and AddLegoModelVO throws on a repeat. Get methods
 * log a missing id and then index the dictionary anyway, so a KeyNotFoundException still follows
 * the log. BuildLegoModelVO gathers whatever pieces exist for an id into a fresh VO and stores it
 * in modelVO, and GetLegoModelVO calls it lazily.
 */
using System.Collections.Generic;
using System.Linq;
using model.vo.legomodel;
using UnityEngine;

namespace utils {
	public class ModelResources : MonoBehaviour
	{
		private AssetBundleRequest currentRequest;
		private int totalFilesToLoad;
		private int totalLoaded;

		public delegate void ModelReadyHandler(string id, LegoModelVO model);
		public event ModelReadyHandler OnModelReady;

		private static ModelResources _instance;

		private Dictionary<string, Material> materials = new Dictionary<string, Material>();
		private Dictionary<string, Texture2D> decorations = new Dictionary<string, Texture2D>();
		private Dictionary<string, GameObject> bricks = new Dictionary<string, GameObject>();
		private Dictionary<string, GameObject> prebuildEffects = new Dictionary<string, GameObject>();
		private Dictionary<string, GameObject> prebuilds = new Dictionary<string, GameObject>();
		private Dictionary<string, GameObject> prebuildslow = new Dictionary<string, GameObject>();
		private Dictionary<string, DataWrapper.ModelLxfData> modellxfdatas = new Dictionary<string, DataWrapper.ModelLxfData>();
		private Dictionary<string, ModelBuildData> modelbuilddata = new Dictionary<string, ModelBuildData>();
		private Dictionary<string, ModelGameData> modelgamedata = new Dictionary<string, ModelGameData>();
		private Dictionary<string, LegoModelVO> modelVO = new Dictionary<string, LegoModelVO>();
		private Dictionary<string, Texture2D> iconsSmall = new Dictionary<string, Texture2D>();
		private Dictionary<string, Texture2D> iconsLarge = new Dictionary<string, Texture2D>();
		private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();

		private List<string> brickpackages = new List<string>();

		private Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

		//SerializedField just for debugging in inspector
		[SerializeField]
		private List<ModelListItem> _models = new List<ModelListItem>();
		public static bool LOAD_ASYNC = true;

		
		/// <summary>
		/// Lazily creates the cache on a GameObject named "_ModelRessources" that survives scene
		/// loads. The loader parents loaded prebuilds and effects under this object.
		/// </summary>
		public static ModelResources Instance
		{
			get {
				if(ModelResources._instance == null)
				{
					GameObject loader = new GameObject();
					loader.name = "_ModelRessources";
					DontDestroyOnLoad(loader);
					_instance = loader.AddComponent<ModelResources>();
				}
				return ModelResources._instance;
			}
		}

		//MATERIAL
		public void AddMaterial(string id, Material material)
		{
			if(!materials.ContainsKey(id))
			{
				materials.Add(id, material);
			}
		}
		
		public bool HasMaterial(string id)
		{
			return materials.ContainsKey(id);
		}

		public bool HasAnyMaterials()
		{
			return materials.Count() > 0;
		}
		
		/// <summary>
		/// An unknown id falls back to the "HotPink" material, so that material has to be cached
		/// before any lookup misses.
		/// </summary>
		public Material GetMaterial(string id)
		{
			if(!materials.ContainsKey(id))
			{
				Debug.LogError("Material not in database: " + id);
				return materials["HotPink"];
			}
			return materials[id];
		}

		//MODEL GAMEDATA
		public void AddModelGameData(string id, ModelGameData data)
		{
			if(!modelgamedata.ContainsKey(id))
			{
				modelgamedata.Add(id, data);
			}
		}
		
		public bool HasModelGameData(string id)
		{
			return modelgamedata.ContainsKey(id);
		}

		public ModelGameData GetModelGameData(string id)
		{
			if(!modelgamedata.ContainsKey(id))
			{
				Debug.LogError("Model Game Data not in database: " + id);
			}
			return modelgamedata[id];
		}

		/// <summary>
		/// Returns every game data entry whose autoGive equals modelId, or an empty list when none
		/// match.
		/// </summary>
		public List<ModelGameData> GetAutoGive(string modelId)
		{
			return modelgamedata.Values.Where((ModelGameData m) => m.autoGive == modelId).ToList();
		}

		/// <summary>
		/// Returns the dictionary itself, not a copy, so changes made by the caller alter the
		/// cache.
		/// </summary>
		public Dictionary<string, ModelGameData> GetAllModelGameData()
		{
			return modelgamedata;
		}

		//DECORATIONS
		public void AddDecoration(string id, Texture2D asset)
		{
			if(!decorations.ContainsKey(id))
			{
				decorations.Add(id, asset);
			}
		}
		
		public bool HasDecoration(string id)
		{
			return decorations.ContainsKey(id);
		}
		
		public Texture2D GetDecoration(string id)
		{
			if(!decorations.ContainsKey(id))
			{
				Debug.LogError("Decoration not in database: " + id);
			}
			return decorations[id];
		}


		/// <summary>
		/// Unlike the other Add methods, a repeat id replaces the stored brick.
		/// </summary>
		public void AddBrick(string id, GameObject asset)
		{
			if(!bricks.ContainsKey(id))
			{
				bricks.Add(id, asset);
			}
			else
			{
				bricks[id] = asset;
			}
		}
		
		public bool HasBrick(string id)
		{
			return bricks.ContainsKey(id);
		}
		
		public GameObject GetBrick(string id)
		{
			if(!bricks.ContainsKey(id))
			{
				Debug.LogError("Brick not in database: " + id);
			}
			return bricks[id];
		}

		//PREBUILD EFFECT
		public void AddPreBuildEffect(string id, GameObject asset)
		{
			if (!prebuildEffects.ContainsKey(id))
			{
				prebuildEffects.Add(id, asset);
			}
		}

		public bool HasPrebuildEffect(string id)
		{
			return prebuildEffects.ContainsKey(id);
		}

		public GameObject GetPrebuildEffect(string id)
		{
			if (!prebuildEffects.ContainsKey(id))
			{
				Debug.LogError("PrebuildEffect not in database: " + id);
			}
			return prebuildEffects[id];
		}
		
		//PREBUILD
		public void AddPreBuild(string id, GameObject asset)
		{
			if(!prebuilds.ContainsKey(id))
			{
				prebuilds.Add(id, asset);
			}
		}

		public bool HasPrebuild(string id)
		{
			return prebuilds.ContainsKey(id);
		}

		/// <summary>
		/// Returns true for an empty array; otherwise it returns false at the first id that has no
		/// prebuild.
		/// </summary>
		public bool HasPrebuilds(string[] ids)
		{
			for(int i = 0; i < ids.Length; i++)
			{
				if(!HasPrebuild(ids[i]))
				{
					return false;
				}
			}
			return true;
		}

		public GameObject GetPrebuild(string id)
		{
			if(!prebuilds.ContainsKey(id))
			{
				Debug.LogError("Prebuild not in database: " + id);
			}
			return prebuilds[id];
		}

		//PREBUILDLOW
		public void AddPreBuildLow(string id, GameObject asset)
		{
			if(!prebuildslow.ContainsKey(id))
			{
				prebuildslow.Add(id, asset);
			}
		}

		public bool HasPrebuildLow(string id)
		{
			return prebuildslow.ContainsKey(id);
		}
		
		public GameObject GetPrebuildLow(string id)
		{
			if(!prebuildslow.ContainsKey(id))
			{
				Debug.LogError("PrebuildLow not in database: " + id);
			}
			return prebuildslow[id];
		}

		//ICONS
		public void AddSmallIcon(string id, Texture2D asset)
		{
			if(!iconsSmall.ContainsKey(id))
			{
				iconsSmall.Add(id, asset);
			}
		}
		
		public bool HasSmallIcon(string id)
		{
			return iconsSmall.ContainsKey(id);
		}
		
		public Texture2D GetSmallIcon(string id)
		{
			if(!iconsSmall.ContainsKey(id))
			{
				Debug.LogError("Icon (small) not in database: " + id);
			}
			return iconsSmall[id];
		}

		public void AddLargeIcon(string id, Texture2D asset)
		{
			if(!iconsLarge.ContainsKey(id))
			{
				iconsLarge.Add(id, asset);
			}
		}
		
		public bool HasLargeIcon(string id)
		{
			return iconsLarge.ContainsKey(id);
		}
		
		public Texture2D GetLargeIcon(string id)
		{
			if(!iconsLarge.ContainsKey(id))
			{
				Debug.LogError("Icon (large) not in database: " + id);
			}
			return iconsLarge[id];
		}
		
		//SOUNDS
		public void AddSound(string id, AudioClip asset)
		{
			if(!sounds.ContainsKey(id))
			{
				sounds.Add(id, asset);
			}
		}
		
		public bool HasSound(string id)
		{
			return sounds.ContainsKey(id);
		}
		
		public AudioClip GetSound(string id)
		{
			if(!sounds.ContainsKey(id))
			{
				Debug.LogError("Sound not in database: " + id);
			}
			return sounds[id];
		}


		//MODELS
		public void AddModel (string id, DataWrapper.ModelLxfData data)
		{
			if(!modellxfdatas.ContainsKey(id))
			{
				modellxfdatas.Add(id, data);
			}
			else
			{
				Debug.LogWarning("Already there... " + id);
			}
		}

		/// <summary>
		/// Follows the same rule as HasPrebuilds, but each id is checked with HasModel.
		/// </summary>
		public bool HasModels(string[] ids)
		{
			for(int i = 0; i < ids.Length; i++)
			{
				if(!HasModel(ids[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// An id counts as a model when its build data is cached or when it is listed as a brick
		/// package.
		/// </summary>
		public bool HasModel(string id)
		{
			return HasModelData(id) || brickpackages.Contains(id);
		}

		public bool HasModelLxfData(string id)
		{
			return modellxfdatas.ContainsKey(id);
		}
		
		public DataWrapper.ModelLxfData GetModelLxfData(string id)
		{
			if(!modellxfdatas.ContainsKey(id))
			{
				Debug.LogError("Model Lxf Data not in database: " + id);
			}
			return modellxfdatas[id];
		}

		//MODEL BUILD DATA
		public void AddModelData(string id, ModelBuildData data)
		{
			if(!modelbuilddata.ContainsKey(id))
			{
				modelbuilddata.Add(id, data);
			}
		}
		
		public bool HasModelData(string id)
		{
			return modelbuilddata.ContainsKey(id);
		}
		
		public ModelBuildData GetModelData(string id)
		{
			if(!modelbuilddata.ContainsKey(id))
			{
				Debug.LogError("Model Config not in database: " + id);
			}
			return modelbuilddata[id];
		}
		
		
		//COMPLETE MODEL VO
		void onModelReady(string id)
		{
			BuildLegoModelVO(id);

			if(OnModelReady != null)
				OnModelReady(id, GetLegoModelVO(id));
		}

		/// <summary>
		/// Dictionary.Add throws if a VO with this id is already stored. The prebuild goes through
		/// AddPreBuild, which keeps any earlier one, and the id is appended to the inspector list.
		/// </summary>
		public void AddLegoModelVO(LegoModelVO vo)
		{
			modelVO.Add(vo.id, vo);
			AddPreBuild(vo.id, vo.prebuildModel);

			this._models.Add(new ModelListItem(vo.id, vo.prebuildModel));
		}

		/// <summary>
		/// Releases the assets of every VO whose id is not in except, and returns those ids.
		/// </summary>
		public List<string> RemoveLegoModelAssetsExcept(List<string> except)
		{
			List<string> removedIds = new List<string>();
			// RemoveLegoModelAssets leaves modelVO untouched, so enumerating its keys here is
			// allowed. The ids are collected and removed after the loop.
			foreach(var id in modelVO.Keys)
			{
				if(!except.Contains(id))
				{
					removedIds.Add(id);
					RemoveLegoModelAssets(id);
				}
			}

			//Rebuild all
			foreach(var id in modellxfdatas.Keys)
			{
				// Rebuilds the VO of every id that still has lxf data, so each surviving VO is
				// reassembled from what is left in the cache.
				BuildLegoModelVO(id);
			}

			for(int i=0; i < removedIds.Count; i++)
			{
				// Removing keys from modelVO during the first loop would break its enumeration, so
				// the removed ids are dropped only here.
				modelVO.Remove(removedIds[i]);
			}

			return removedIds;
		}

		/// <summary>
		/// Sounds are unloaded from the SoundManager before dropping them from the cache; the
		/// prebuild object and its effect are destroyed, the low prebuild only forgotten.
		/// </summary>
		public void RemoveLegoModelAssets(string id)
		{
			//LEGO ASSETS
			if(HasModel(id))
			{			
				var soundIds = view.components.sound.SoundNames.GetAllModelSoundName(id);
				for(int i = 0; i < soundIds.Count();i++)
				{
					if(HasSound(soundIds[i]))
					{
						view.components.sound.SoundManager.instance.UnloadSound(soundIds[i]);
						sounds.Remove(soundIds[i]);
					}
				}


				// Game data, materials, decorations and the modelVO entry are left in place;
				// RemoveLegoModelAssetsExcept removes VO entries itself.
				modellxfdatas.Remove(id);
				
				if(HasPrebuildLow(id))
					prebuildslow.Remove(id);

				if(HasPrebuild(id))
				{
					GameObject.Destroy(prebuilds[id]);
					prebuilds.Remove(id);
				}
				if(HasPrebuildEffect(id))
				{
					GameObject.Destroy(prebuildEffects[id]);
					prebuildEffects.Remove(id);
				}
				if(HasModelData(id))
				{
					modelbuilddata.Remove(id);
				}

			}
			
			//BRICK PACKAGES
			if(brickpackages.Contains(id))
			{
				// Leaving a brick package replaces the whole brick cache, so bricks of every model
				// are dropped, not only this package's.
				bricks = new Dictionary<string, GameObject>();

				brickpackages.Remove(id);
			}
		}

		/// <summary>
		/// Builds a VO with id "fixed" that holds every cached material and decoration. This VO is
		/// not stored in modelVO.
		/// </summary>
		public LegoModelVO GetFixedBuildVO()
		{
			var vo = new LegoModelVO("fixed");
			foreach(var item in materials)
			{
				vo.AddMaterial(item.Key, item.Value);
			}
			foreach(var item in decorations)
			{
				vo.AddDecoration(item.Key, item.Value);
			}
			return vo;
		}


		/// <summary>
		/// Makes sure a VO exists for each id that has game data, then returns the modelVO
		/// dictionary itself, which can also hold ids without game data.
		/// </summary>
		public Dictionary<string, LegoModelVO> GetAllLegoModelVOs()
		{
			foreach(KeyValuePair<string, ModelGameData> model in modelgamedata)
			{
				GetLegoModelVO(model.Key);
			}

			return modelVO;
		}

		/// <summary>
		/// Entries line up with ids by index, and each VO is built on its first request.
		/// </summary>
		public LegoModelVO[] GetLegoModelVOs(string[] ids)
		{
			LegoModelVO[] models = new LegoModelVO[ids.Length];
			for (int i = 0; i < ids.Length; i++) {
				models[i] = GetLegoModelVO(ids[i]);
			}

			return models;
		}
		
		/// <summary>
		/// Builds only when no VO is cached. A cached VO is returned as it is, even if assets for
		/// the id arrived after it was built.
		/// </summary>
		public LegoModelVO GetLegoModelVO(string id)
		{
			if(!modelVO.ContainsKey(id))
			{
				BuildLegoModelVO(id);
			}

			return modelVO[id];
		}

		/// <summary>
		/// Always starts a new VO and fills in only the parts already cached, so missing bricks,
		/// materials, prebuilds or sounds are left out without error. The result replaces any
		/// earlier VO for the id, and callers already holding the old VO are not updated.
		/// </summary>
		public LegoModelVO BuildLegoModelVO(string id)
		{

			var vo = new LegoModelVO(id);
			
			if(HasModelLxfData(id))
			{
				vo.modelLxfData = GetModelLxfData(id);
			}
			
			if(HasModelData(id))
			{
				vo.modelBuildData = GetModelData(id);
				var bricks = vo.modelBuildData.brickDesignIds;
				for(int i = 0; i < bricks.Count; i++)
				{
					if(HasBrick(bricks[i]))
					{
						vo.AddBrick(bricks[i], GetBrick(bricks[i]));
					}
				}
				var materials = vo.modelBuildData.materialIds;
				for(int i = 0; i < materials.Count; i++)
				{
					if(HasMaterial(materials[i]))
					{
						vo.AddMaterial(materials[i], GetMaterial(materials[i]));
					}
				}
			}
			// Every VO gets these two decorations, loaded from Resources on each build, and the
			// HotPink and DecorationBase materials. If DecorationBase is absent, GetMaterial
			// substitutes HotPink, so HotPink itself must be cached.
			vo.AddDecoration("603159", Resources.Load("Decorations/decoration_603159") as Texture2D);
			vo.AddDecoration("groundshadow", Resources.Load("Decorations/groundshadow") as Texture2D);
			vo.AddMaterial("HotPink", GetMaterial("HotPink"));
			vo.AddMaterial("DecorationBase", GetMaterial("DecorationBase"));
			
			if(HasPrebuildEffect(id))
			{
				vo.prebuildEffect = GetPrebuildEffect(id);
			}
			if(HasPrebuild(id))
			{
				vo.prebuildModel = GetPrebuild(id);
			}
			if(HasPrebuildLow(id))
			{
				vo.prebuildModelLow = GetPrebuildLow(id);
			}
			if(HasModelGameData(id))
			{
				vo.modelGameData = GetModelGameData(id);
			}

			// Only model sounds the loader has already cached are attached.
			var soundIds = view.components.sound.SoundNames.GetAllModelSoundName(id);
			for(int i = 0; i < soundIds.Count();i++)
			{
				if(HasSound(soundIds[i]))
				{
					vo.AddSound(soundIds[i], GetSound(soundIds[i]));
				}
			}

			modelVO[id] = vo;
			return vo;
		}

		/// <summary>
		/// Returns the loaded fraction; for example, 3 of 12 files gives 0.25. A zero total returns
		/// 0 instead of dividing by zero.
		/// </summary>
		public float GetLoadProgress()
		{
			if(totalFilesToLoad == 0)
				return 0;
			return (float)totalLoaded / totalFilesToLoad;
		}

		void OnGUI()
		{
		}
	}


	/// <summary>
	/// A serializable pair of id and prebuild, so the inspector can list the models added through
	/// AddLegoModelVO.
	/// </summary>
	[System.Serializable]
	public class ModelListItem 
	{
		public string id;
		public GameObject prebuildModel;
		
		public ModelListItem(string p_id, GameObject p_prebuild)
		{
			this.id = p_id;
			this.prebuildModel = p_prebuild;
		}
	}
}

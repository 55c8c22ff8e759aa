/*
 * Loads one model's assets from Resources in coroutines and stores them in the ModelResources
 * cache. LoadResources first makes sure the model's build data is cached. It then loads each model
 * sound, the prebuilt mesh and the optional effect one after another, and raises
 * OnAllModelResourcesLoaded with the id. LoadBricks also makes sure build data is cached, then
 * loads every brick design id that data lists and raises OnAllBricksLoaded. Both paths share
 * DoLoadModelData, which parses the data XML only when the cache lacks it.
 */
using UnityEngine;
using System.Collections;
using model.vo.legomodel;
using System.Collections.Generic;
using model.parsers;
using System.Xml.Linq;
using view.components.sound;
using System.Linq;
using Events;

namespace utils
{
	class ModelResourceLoader : MonoBehaviour
	{
		private const string MAIN_BRICK_MESH_PATH = "Bricks/";
		private const string MAIN_RESOURCES_PATH = "Models/";
		private const string DATA_PATH = "Data/";
		private const string SOUND_PATH = "Sound/";
		private const string MESH_PATH = "Mesh/";
		private const string EFFECT_PATH = "Effect/";

		public delegate void ModelResourceLoaderEvent();
		public delegate void ModelResourceLoaderModelEvent(string id);
		public event ModelResourceLoaderModelEvent OnAllModelResourcesLoaded;
		public event ModelResourceLoaderEvent OnAllBricksLoaded;

		private static ModelResourceLoader _instance;

		private int totalFilesToLoad;
		private int totalFilesLoaded;

		private ModelBuildData currentModelData;

		/// <summary>
		/// Lazily creates the loader on a new GameObject that survives scene loads. _instance is
		/// assigned only here, so a loader added to a scene by hand is not what this returns.
		/// </summary>
		public static ModelResourceLoader Instance
		{
			get {
				if(ModelResourceLoader._instance == null)
				{
					GameObject loader = new GameObject();
					loader.name = "_ModelResourceLoader";
					DontDestroyOnLoad(loader);
					_instance = loader.AddComponent<ModelResourceLoader>();
				}
				return ModelResourceLoader._instance;
			}
		}

		public string GetModelResourcePath(string modelId)
		{
			return MAIN_RESOURCES_PATH + modelId + "/";
		}

		/// <summary>
		/// For id "abc" this gives "Models/abc/Data/abcData".
		/// </summary>
		public string GetDataAssetPath(string modelId)
		{
			return GetModelResourcePath(modelId) + DATA_PATH + modelId + "Data";
		}

		public string GetSoundPath(string modelId)
		{
			return GetModelResourcePath(modelId) + SOUND_PATH;
		}

		public string GetMeshAssetPath(string modelId)
		{
			return GetModelResourcePath(modelId) + MESH_PATH + modelId;
		}

		/// <summary>
		/// The file name is the folder name without its trailing slash, so for id "abc" the path is
		/// "Models/abc/Effect/Effect".
		/// </summary>
		public string GetEffectAssetPath(string modelId)
		{
			return GetModelResourcePath(modelId) + EFFECT_PATH + EFFECT_PATH.Remove(EFFECT_PATH.Length - 1, 1);
		}

		public void LoadResources(string modelId)
		{
			StartCoroutine(DoLoadResources(modelId));
		}

		private IEnumerator DoLoadResources(string modelId)
		{
			// Waiting on the nested coroutine ensures build data is cached before any asset load
			// starts.
			yield return StartCoroutine(DoLoadModelData(modelId));

			//Determine what is to be done
			totalFilesToLoad  = 3 + SoundNames.ALL_MODEL_SOUNDS.Length;
			// The counter starts at 1 for the data already loaded. With four entries in
			// ALL_MODEL_SOUNDS and four sound ids, the total is 7, and the counter reaches 5 after
			// the sounds, 6 after the mesh and 7 after the effect.
			totalFilesLoaded = 1;

			var soundIds = SoundNames.GetAllModelSoundName(modelId);
			for(int i = 0; i < soundIds.Count();i++)
			{
				// Sounds load one at a time. A missing clip still advances the counter but is not
				// cached.
				var currentRequest = Resources.LoadAsync<AudioClip>(GetSoundPath(modelId) + soundIds[i]);
				yield return currentRequest;
				++totalFilesLoaded;
				if(currentRequest.asset != null)
				{
					ModelResources.Instance.AddSound(soundIds[i], currentRequest.asset as AudioClip);
				}
			}
			ResourceRequest rqt = Resources.LoadAsync<GameObject>(GetMeshAssetPath(modelId));
			yield return rqt;
			++totalFilesLoaded;
			GameObject originalModel = null;
			if(rqt.asset != null)
			{
				// The copy is parked far below the scene at y = -1000, under the ModelResources
				// object, and is cached as the model's prebuild.
				originalModel = Instantiate(rqt.asset as GameObject);
				originalModel.transform.position = new Vector3(0, -1000, 0);
				originalModel.transform.parent = ModelResources.Instance.gameObject.transform;
			}
			else {
				// A missing mesh is replaced by an empty, named placeholder, so the cache always
				// holds a prebuild for the id.
				originalModel = new GameObject();
				originalModel.name = "Missing_Model_" + modelId;
				Debug.LogError("No model for " + modelId);
			}
			ModelResources.Instance.AddPreBuild(modelId, originalModel);
			//disable original so it doesn't trigger an update
			originalModel.SetActive(false);
			
			// The effect is optional. It is cached only when the asset exists, and unlike the
			// prebuild it is left active.
			rqt = Resources.LoadAsync<GameObject>(GetEffectAssetPath(modelId));
			yield return rqt;
			++totalFilesLoaded;
			if(rqt.asset != null)
			{
				var effect = Instantiate(rqt.asset as GameObject);
				effect.transform.position = new Vector3(0, -1000, 0);
				effect.transform.parent = ModelResources.Instance.gameObject.transform;
				ModelResources.Instance.AddPreBuildEffect(modelId, effect);
			}

			if(OnAllModelResourcesLoaded != null)
				OnAllModelResourcesLoaded(modelId);
		}

		private IEnumerator DoLoadModelData(string modelId)
		{
			if(ModelResources.Instance.HasModelData(modelId))
			{
				currentModelData = ModelResources.Instance.GetModelData(modelId);
			}
			else
			{
				// The data asset must exist. Its XML text is parsed into ModelBuildData and
				// cached, so later calls skip the load.
				ResourceRequest rqt = Resources.LoadAsync<TextAsset>(GetDataAssetPath(modelId));
				yield return rqt;
				currentModelData = ModelBuildDataParser.GetModelData(XDocument.Parse((rqt.asset as TextAsset).text));
				ModelResources.Instance.AddModelData(modelId, currentModelData);
			}
		}

		public void LoadBricks(string modelId)
		{
			StartCoroutine(DoLoadBricks(modelId));
		}

		private IEnumerator DoLoadBricks(string modelId)
		{
			float timeStart = Time.timeSinceLevelLoad;			

			yield return StartCoroutine(DoLoadModelData(modelId));
			
			// This reads the cache rather than currentModelData; both hold the same data once
			// DoLoadModelData has finished.
			List<string> bricks = ModelResources.Instance.GetModelData(modelId).brickDesignIds;
			for(int i = 0; i < bricks.Count; i++)
			{
				ResourceRequest rqt = Resources.LoadAsync<GameObject>(MAIN_BRICK_MESH_PATH + bricks[i]);
				yield return rqt;
				// AddBrick overwrites, so a brick whose asset is missing is stored as null, and a
				// reload replaces the earlier asset.
				ModelResources.Instance.AddBrick(bricks[i], rqt.asset as GameObject);
			}
			if(OnAllBricksLoaded != null)
				OnAllBricksLoaded();
		}
	}
}

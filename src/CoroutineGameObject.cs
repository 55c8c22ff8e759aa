using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the navigation's scene loads and asset unloads in coroutines and reports them through
/// events, always on a later frame. Its GameObject is kept across the loads it makes.
/// </summary>
public class CoroutineGameObject : MonoBehaviour
{
	public event Action OnSceneLoaded;
	public event Action<float> OnSceneLoadProgress;
	public event Action OnAssetsUnloaded;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void LoadScene(string sceneName)
	{
		StartCoroutine(DoLoadScene(sceneName));
	}

	public void UnloadUnusedAssets()
	{
		StartCoroutine(DoUnloadUnusedAssets());
	}

	private IEnumerator DoLoadScene(string sceneName)
	{
		AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
		while (!operation.isDone)
		{
			yield return null;
			if (OnSceneLoadProgress != null)
			{
				OnSceneLoadProgress(operation.progress);
			}
		}
		if (OnSceneLoaded != null)
		{
			OnSceneLoaded();
		}
	}

	private IEnumerator DoUnloadUnusedAssets()
	{
		AsyncOperation operation = Resources.UnloadUnusedAssets();
		while (!operation.isDone)
		{
			yield return null;
		}
		if (OnAssetsUnloaded != null)
		{
			OnAssetsUnloaded();
		}
	}
}

using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of every scene root. Init boots the game through the Bootstrap scene when the scene was
/// opened on its own; Update reports the device back key.
/// </summary>
public class SceneRoot : MonoBehaviour
{
	private const string BOOTSTRAP_SCENE = "Bootstrap";

	public event Action DeviceBackClicked;

	/// <summary>
	/// Once the game is started the navigation finds this root by name and attaches its mediator,
	/// so there is nothing to do. Opened directly, the scene is replaced by Bootstrap, whose
	/// startup then loads Config.START_ISLAND (set by an island before this call) or the start
	/// scene.
	/// </summary>
	protected void Init()
	{
		if (!Main.INITIALIZED)
		{
			Debug.Log("[SceneRoot] > " + name + " opened without Main, starting through " + BOOTSTRAP_SCENE);
			SceneManager.LoadScene(BOOTSTRAP_SCENE);
		}
	}

	protected virtual void Update()
	{
		// Escape is the Android back key.
		if (Input.GetKeyDown(KeyCode.Escape) && DeviceBackClicked != null)
		{
			DeviceBackClicked();
		}
	}

	public virtual void InitializeScene()
	{
	}

	public virtual void SetData(object data)
	{
	}
}

/*
 * Shows a rotating 3D island preview while a reward is displayed. DisplayIslandReward activates
 * the object and starts a coroutine. The coroutine loads the preview prefab for the id from
 * Resources, parents it at the origin of islandHolder and keeps guiCamera3D on. HideIslandReward
 * only clears the showing flag. The coroutine then turns the camera off, deactivates the object
 * and destroys the preview.
 */
using System.Collections;

using UnityEngine;

public class IslandRewardDisplay : MonoBehaviour
{
	[SerializeField]
	private Camera guiCamera3D;
	[SerializeField]
	private Transform islandHolder;

	public Transform shiny;
	private IslandPreview curIsland;

	private bool showing;

	public void DisplayIslandReward(string islandid)
	{
		gameObject.SetActive(true);
		StartCoroutine(eShow(islandid));
	}

	private IEnumerator eShow(string islandid)
	{
		// Any preview left from an earlier display is destroyed before the new one is made.
		if (curIsland != null)
		{
			GameObject.Destroy(curIsland.gameObject);
		}
		
		var gob = GameObject.Instantiate(Resources.Load("IslandPreviewMeshes/preview_" + islandid)) as GameObject;
				
		curIsland = gob.GetComponent<IslandPreview>();
		
		gob.gameObject.SetActive(true);
		gob.transform.parent = islandHolder;
		gob.transform.localPosition = Vector3.zero;
		gob.transform.localRotation = Quaternion.identity;

		guiCamera3D.enabled = true;

		gameObject.SetActive(true);

		showing = true;

		yield return null;

		// The camera is switched back on every frame, so it stays on even if other code turns it
		// off while the reward is showing.
		while(showing)
		{
			guiCamera3D.enabled = true;
			yield return null;
		}

		guiCamera3D.enabled = false;

		gameObject.SetActive(false);
		GameObject.Destroy(curIsland.gameObject);
	}

	public void HideIslandReward()
	{
		// Teardown happens when the coroutine next resumes, which needs this GameObject to still
		// be active.
		showing = false;
	}
}

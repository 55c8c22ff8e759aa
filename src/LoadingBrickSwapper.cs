/*
 * Each time the object is enabled, it replaces its child brick with a prefab picked at random by
 * name from Resources/Prefabs/LoaderBricks. The new brick is tinted with BrickColor, given a
 * random upward-leaning orientation and scaled to 0.7. Setting BrickColor afterwards retints the
 * current brick straight away.
 */
using UnityEngine;

public class LoadingBrickSwapper : MonoBehaviour
{
	public GameObject currentBrick;
	public string[] availableBricks;
	public Material[] availableColors;
	
	private Color brickColor;
	private Material brickMaterial;
	public Color BrickColor
	{
		get { return brickColor; }
		set {
			brickColor = value;
			
			Material m = currentBrick.GetComponent<MeshRenderer>().material;
			m.color = brickColor;
		}
	}
	
	private void OnEnable()
	{
		if (currentBrick != null)
		{
			GameObject.Destroy(currentBrick);
			// The material instance made for the old brick goes with it.
			if (brickMaterial != null)
				GameObject.Destroy(brickMaterial);
		}
		
		// The integer Range excludes its upper bound, so three names give r as 0, 1 or 2.
		int r = UnityEngine.Random.Range(0, availableBricks.Length);
		
		currentBrick = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/LoaderBricks/" + availableBricks[r]));

		currentBrick.transform.parent = transform;
		currentBrick.transform.localPosition = Vector3.zero;
		currentBrick.transform.localRotation = Quaternion.identity;

		// Reading renderer.material gives this brick its own material instance, which is kept so
		// the next enable can destroy it. If BrickColor was never set, it is the default Color
		// (0,0,0,0).
		Material m = currentBrick.GetComponent<MeshRenderer>().material;
		brickMaterial = m;
		m.color = BrickColor;
		currentBrick.GetComponent<MeshRenderer>().material = m;
		
		
		// insideUnitSphere has length at most 1, so adding 3 × up gives the up hint a y of at
		// least 2. The brick's up therefore always leans into the upper hemisphere, while its
		// facing is fully random.
		currentBrick.transform.rotation = Quaternion.LookRotation(Random.insideUnitSphere, (Random.insideUnitSphere + Vector3.up * 3).normalized);
		
		currentBrick.transform.localScale = Vector3.one * 0.7f;
	}
}

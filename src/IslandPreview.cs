using UnityEngine;

public class IslandPreview : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The Euler angles are read back each frame, so the spin adds 20 degrees per second around
		// the local Y axis regardless of frame rate.
		Vector3 originalRot = transform.localRotation.eulerAngles;
		
		originalRot.y += Time.deltaTime * 20f;
		
		transform.localRotation = Quaternion.Euler(originalRot);
	}
}

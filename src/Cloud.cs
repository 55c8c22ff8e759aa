/*
 * Holds a cloud's particle and, when given a camera, stores it and hides the mesh renderer.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {

	public ParticleSystem.Particle particle;
	Camera lookCam;
	int upMod;

	public void UpdateMaterial(Camera look){
		lookCam = look;
		var meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	}
}

/*
 * Builds a field of clouds from one source cloud and drives them through a ParticleSystem. Start
 * clones the source, gives each cloud a particle, and groups the clouds into cluster objects
 * placed at random inside areaSize3Ds, raised by centerHeight. Each frame, Update copies every
 * cloud's world position into the particle array and pushes it to the particle system. It then
 * drifts every cluster by the wind vector and folds back any cluster that drifts too far from the
 * world origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudMachine : MonoBehaviour {

	public Cloud cloudSource;
	public float areaSize = 100f;
	public Vector3 areaSize3Ds = new Vector3(700,40,700);
	public float centerHeight = 100;
	public int numClouds = 5;
	public int numSubClouds = 2;
	public float cloudSize =20;
	public float subCloudSize = 20;
	public bool randomDirection = true;
	public Vector3 nonRandomDir = Vector3.zero;
	
	List<Cloud> clouds;
	List<Transform> clusters;
	Vector3 winddir;
	
	public Camera _camera;
	ParticleSystem psys;
	ParticleSystem.Particle[] parts;
	
	// Use this for initialization
	void Start () {
		psys = GetComponent<ParticleSystem>();
		clusters = new List<Transform >();
		clouds = new List<Cloud>();
		//create clouds
		clouds.Add(cloudSource);
		
		// Random horizontal wind of up to 10 units per second; insideUnitCircle fills x and y, so
		// its y is moved to z.
		winddir = Random.insideUnitCircle * 10;
		winddir.z = winddir.y;
		winddir.y = 0;
		// With randomDirection off, nonRandomDir is used as given, so its length is the speed in
		// units per second.
		if(!randomDirection) winddir = nonRandomDir;
		int count = 0;
		// The array holds one entry per cloud: the source plus numClouds*numSubClouds copies. With
		// the defaults that is 5*2+1 = 11. Update relies on this matching the clouds list index
		// for index.
		parts = new ParticleSystem.Particle[numClouds * numSubClouds + 1];
		// Iteration zero reuses cloudSource, which was already added to clouds, so only later
		// iterations instantiate and add copies.
		for(var i =0; i<=numClouds*numSubClouds; i++){
			var c = cloudSource;
			if(i > 0){
				var go = GameObject.Instantiate(cloudSource.gameObject);
				c = go.GetComponent<Cloud>();
				clouds.Add(c);
			}
			var part = new ParticleSystem.Particle();
			part.startLifetime = 10;
			// Random.Range with integer arguments gives 0 to 15, so lifetimes run from 0 to 9.375
			// in steps of 0.625, staggering the particles against startLifetime 10.
			part.lifetime = 0.0625f*Random.Range(0,16)*10;
			part.startSize = subCloudSize*200;
			Color32 color = Color.white;
			part.startColor = color;
			parts[count++] = part;
			c.particle = part;
		}
		
		var cc = numSubClouds+1;
		var centerpos = Vector3.zero;
		GameObject clusterGo = null;
		foreach(var c in clouds){
			// cc starts above numSubClouds, so the first cloud opens a cluster. Each cluster then
			// takes numSubClouds+1 clouds. With the defaults, 11 clouds fill clusters of 3, 3, 3
			// and 2.
			if(cc>numSubClouds){
				clusterGo = new GameObject("cluster");
				clusterGo.transform.parent = transform;
				clusters.Add(clusterGo.transform);
				centerpos = new Vector3(
					Random.Range(-areaSize3Ds.x/2,areaSize3Ds.x/2),
					Random.Range(-areaSize3Ds.y/2,areaSize3Ds.y/2),
					Random.Range(-areaSize3Ds.z/2,areaSize3Ds.z/2)
				);
				
				// With the default areaSize3Ds height of 40 and centerHeight 100, cluster centres
				// fall between 80 and 120.
				centerpos.y += centerHeight;
				
				
				clusterGo.transform.localPosition = centerpos;
				cc=0;
			}
			c.transform.parent = clusterGo.transform;
			// The integer ranges give whole offsets: x from -5 to 4, y -1 or 0, z -2 to 1, each
			// times cloudSize. With the default 20, x runs from -100 to 80.
			var spos = new Vector3(Random.Range(-5,5), Random.Range(-1,1), Random.Range(-2,2))* cloudSize;
			c.transform.localPosition = spos;
			// Each axis is scaled by 1 or 2 times subCloudSize, because the integer Range excludes
			// 3.
			c.transform.localScale = new Vector3(Random.Range(1,3), Random.Range(1,3),Random.Range(1,3))*subCloudSize;
			c.transform.localRotation = Quaternion.AngleAxis(Random.Range(0,360), Random.insideUnitSphere);
			c.UpdateMaterial(_camera);
			c.particle.position = c.transform.position;
			cc++;
		}
		
		foreach(var v in clusters){
			var rot= Quaternion.AngleAxis(Random.Range(0,360), Vector3.up);
			v.rotation = rot;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(parts!=null){
			int i = 0;
			
			foreach(var c in clouds){
				if(parts == null) break;
				// The particle at index i follows clouds[i]; both were filled in the same order in
				// Start.
				parts[i].position = c.transform.position;
				i++;
			}
			psys.SetParticles(parts, parts.Length );
			}
			Vector3 moveWind = winddir * Time.deltaTime;
			foreach(var v in clusters){
				v.position = v.transform.position+moveWind;
				var wpos = v.position;
				wpos.y = 0;
				// Only the horizontal distance from the world origin counts. A cluster at x 810 is
				// mirrored to x -729 at the same height, so it re-enters from the far side.
				if(wpos.magnitude>800){
					v.position = new Vector3(-v.position.x*0.9f,v.position.y,-v.position.z*0.9f);
				}
			}
		}
}

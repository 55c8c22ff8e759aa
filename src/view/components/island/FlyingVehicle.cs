/*
 * Flies a vehicle without navigation: Awake disables the NavMeshAgent, but its speed is still used
 * as cruise speed. In PATROL, helicopters head straight for currentTarget and turn about the
 * vertical axis only. Other classes turn gradually and slow down in proportion to their heading
 * error. SetDestination and Stop only toggle isFlying, so movement comes from Update alone.
 */
using UnityEngine;

namespace view.components.island {
public class FlyingVehicle : Vehicle {
	public bool isFlying = false;

	Vector3 direction = new Vector3();
	Vector3 targetDir = new Vector3();
	float force = 0;

	public override void Awake ()
	{
		base.Awake ();
		this.checkRoutesForPhysics = true;
		this.distanceToComplete = 6;

		//Set off NavMeshAgent as not used
		NavMeshAgent.enabled = false;
	
	}

	public override void Update () {
		base.Update();

		if(State == Creature.CreatureState.PATROL ) {
		   
		    if(VehicleClass == VehicleEnum.VEHICLE_CLASS.HELICOPTER){
				targetDir =  currentTarget - transform.position;
				// The move uses the full target vector, climbing or descending; height is dropped
				// only for the rotation.
				transform.position += targetDir.normalized * 	NavMeshAgent.speed * Time.deltaTime;
				float step = 8 * Time.deltaTime;
				targetDir.y = 0.0f;
				Vector3 newRot = Vector3.RotateTowards(transform.forward, targetDir, step, 0.0F);
				transform.rotation = Quaternion.LookRotation(newRot);
			}else{
				
				var rotationSpeed = 0.6f;
				// Inside 5 units of the target, turning triples from 0.6 to 1.8 radians per
				// second.
				if(GetRemainingDistance() < 5){
					rotationSpeed*=3.0f;
				}

				float step = rotationSpeed * Time.deltaTime;
				var newDir = Vector3.RotateTowards(transform.forward, targetDir, step, 0.0F);
				Debug.DrawRay(transform.position, newDir, Color.red);
				
				var angleBetween = Vector3.Angle(transform.forward,targetDir);
				transform.rotation = Quaternion.LookRotation(newDir);

				direction = transform.TransformDirection(Vector3.forward);
				// targetDir is refreshed after the turn, so each frame turns toward the previous
				// frame's target vector.
				targetDir =  currentTarget - transform.position;

				float speed = NavMeshAgent.speed;

		    	// Speed falls with heading error: 90 degrees off halves it, and 180 degrees stops
		    	// forward motion.
		    	speed *= (1-Mathf.Min(1,angleBetween/180));

				// On the final approach, speed scales by distance/80, clamped to 0.5–1. At 60
				// units that is 0.75; under 40 units it is 0.5.
				if(CurrentSubRouteIndex == subRoutes.Count-1 && CurrentTargetIndex >= CurrentSubRoute.Count-2) {
					//we're in last route
					speed *= (Mathf.Clamp((GetRemainingDistance()/80),0.5f,1f));

					}

					transform.position += direction.normalized  * speed * Time.deltaTime;
			}
		}
	}

	public override void StartDriveMission (RoadNetwork roadNetwork, model.vo.island.RouteData routeData)
	{
		base.StartDriveMission (roadNetwork, routeData);
		// Called after the base setup so the first waypoint and direction vector are in place.
		SetNextWayPoint(); // To set direction vector
		
	}

	protected override void SetDestination (Vector3 pos)
	{
		// At the start of every subroute after the first, a plane snaps to face its target.
		if( CurrentSubRouteIndex > 0 && CurrentTargetIndex == 1) {
			if(VehicleClass == VehicleEnum.VEHICLE_CLASS.PLANE){
				transform.LookAt(currentTarget);	
			}
		}
		isFlying = true;
	}

	protected override void Stop ()
	{
		isFlying = false;
	}

	protected override float GetRemainingDistance ()
	{
		return Vector3.Distance(transform.position,currentTarget);
	}
}
}

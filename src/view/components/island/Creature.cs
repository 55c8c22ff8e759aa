/*
 * Runs a creature as a small state machine over a NavMeshAgent and a legacy Animation. Awake must
 * run first: it builds the clip names from the object name, finds the agent and animation, and
 * decides whether animation is possible. Update checks the state each frame. IDLE waits idleTime,
 * then walks. WALKING idles on arrival, and repaths when no path exists, the distance is infinite,
 * or the creature seems stuck. ATTENTION faces the main camera. DoAction switches state. WALK goes
 * through SetCurrentDestination, and SMASH starts a coroutine that ends in IDLE and raises
 * OnSmashComplete.
 */
using UnityEngine;
using System.Collections;
using System;

namespace view.components.island {
public class Creature : MonoBehaviour {

	#region private vars
	[SerializeField] private ESmashBehaviourType smashAppearBehaviour;
	[SerializeField] private ESmashBehaviourType smashDisappearBehaviour = ESmashBehaviourType.IDLE;
	[SerializeField] private ActivityArea area;
	#endregion

	#region public vars
	/// <summary>
	/// Update acts on IDLE, WALKING and ATTENTION; SMASHING is an explicit no-op, and WAITING and
	/// PATROL have no case there.
	/// </summary>
	public enum CreatureState { WALKING, IDLE, SMASHING, ATTENTION, WAITING, PATROL };
	
	[SerializeField]
	private CreatureState state = CreatureState.IDLE;
	
	public ESmashBehaviourType SmashAppearBehaviour {
		get { return smashAppearBehaviour; }
		set {smashAppearBehaviour = value;}
	}

	public ESmashBehaviourType SmashDisappearBehaviour {
		get { return smashDisappearBehaviour; }
		set {smashDisappearBehaviour = value; }
	}
	
	/// <summary>
	/// DoAction handles WALK, IDLE, SMASH and ATTEND; WAIT has no case and does nothing.
	/// </summary>
	public enum CreatureAction { WALK, IDLE, SMASH, ATTEND, WAIT };

	public ActivityArea Area {
		get { return area; }
		set { area = value; }
	}

	/// <summary>
	/// This is the current idle wait. Each IDLE action redraws it between idleTimeMin and
	/// idleTimeMax, and a smash sets it back to 5.
	/// </summary>
	protected float idleTime = 5.0f;
	protected float idleTimeMin = 3.0f;
	protected float idleTimeMax = 6.0f;
	
	protected bool canAnimate = true;
	protected string animMoveName = "Move";
	protected string animWalkName = "Walk";
	protected string animIdleName = "Idle";
	protected string animSmashName = "Smash";

	#endregion
	#region protected vars
	/// <summary>
	/// This holds the time the current idle period began; IDLE walks once more than idleTime has
	/// passed since it.
	/// </summary>
	protected float lastChangeDir = 0.0f;
	protected Animation modelAnimation = null;
	#endregion

	#region private vars
	/// <summary>
	/// The id is kept across calls and replaced only by a non-empty target. It is handed to
	/// OnSmashComplete.
	/// </summary>
	private string currentTargetId = string.Empty;
	private Vector3 destination;
	private NavMeshAgent _navMeshAgent;
	#endregion

	#region properties
	public BuildSlot ParentBuildSlot { get; set;}

	public CreatureState State {
		get { return state; }
		set {state = value;}
	}

	protected NavMeshAgent NavMeshAgent {
		get { return _navMeshAgent; }
		set { _navMeshAgent = value;}
	}
	#endregion

	#region public methods

	public delegate void CreatureEvent (Creature creature, string id);
	public event CreatureEvent OnSmashComplete; 

	public void DisableNavMeshAgent(){
		_navMeshAgent.enabled = false;
	}
	/// <summary>
	/// Returns 0 when no agent was found in Awake.
	/// </summary>
	public float GetNavMeshAgenRadius ()
	{
		if(_navMeshAgent!=null)
			return _navMeshAgent.radius;
		return 0.0f;
	}
	


	/// <summary>
	/// Awake this instance.
	/// </summary>
	public virtual void Awake() {

		// The name needs an underscore. Otherwise LastIndexOf returns -1 and Substring throws.
		var creatureIdentifier = name.Substring(0, name.LastIndexOf("_"));
		animMoveName = "anim_" + creatureIdentifier + "_P_" + animMoveName;
		animIdleName = "anim_" + creatureIdentifier + "_P_" + animIdleName;
		animSmashName = "anim_" + creatureIdentifier + "_P_" + animSmashName;
		animWalkName = "anim_" + creatureIdentifier + "_P_" + animWalkName;

		modelAnimation = gameObject.GetComponentInChildren<Animation>();
		NavMeshAgent = gameObject.GetComponent<NavMeshAgent>();

		// Back-dating by idleTime makes an IDLE creature start walking within its first frames
		// instead of waiting.
		lastChangeDir = Time.timeSinceLevelLoad - idleTime;

		// Every animation call is guarded by this, so a model without an idle clip never animates.
		canAnimate =(modelAnimation != null && modelAnimation.GetClipCount() > 0 && modelAnimation.GetClip(animIdleName) != null);

		}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update() {
		switch(State) {
			case CreatureState.IDLE:
				if(Time.timeSinceLevelLoad - lastChangeDir > idleTime) {
					DoAction(CreatureAction.WALK);
				}
			break;
			case CreatureState.WALKING:			
				if(NavMeshAgent.hasPath){
					if(NavMeshAgent.remainingDistance < 1.0f) {
						DoAction(CreatureAction.IDLE);
					}else if(NavMeshAgent.remainingDistance == float.PositiveInfinity) {
						DoAction(CreatureAction.WALK);
					}else if(actualVelocity < _navMeshAgent.speed*(1.0f/70)){
						                               
                            //Sometimes bunnies/wood can get stuck, but i only want it to happen for truly stuck bunnies and not just "slow" ones.
						if(!mightBeStuck){
							lastStuckTime = Time.timeSinceLevelLoad;
							mightBeStuck = true;
						}
						if(Time.timeSinceLevelLoad -lastStuckTime > _navMeshAgent.speed*(1.0f/35)){
							mightBeStuck = false;
							DoAction(CreatureAction.WALK);
						}
					}else{
						mightBeStuck = false;
					}
				} else {
					DoAction(CreatureAction.WALK);
				}
			break;
			case CreatureState.SMASHING:

				break;

			case CreatureState.ATTENTION:
				if(Camera.main!=null) LookAtPosition(Camera.main.transform.position);
			break;
		}
		// This must stay after the switch so actualVelocity next frame measures exactly one
		// frame's movement.
		lastPos = transform.position;

	}

	public virtual void DoAction(CreatureAction action) {
		DoAction(action, string.Empty);
	}

	/// <summary>
	/// obstac is used only by SMASH, and SmashSequence dereferences it, so a smash needs a non-null
	/// obstacle.
	/// </summary>
	public virtual void DoAction(CreatureAction action, string target, Obstacle obstac = null) {
		if(target != string.Empty){
			currentTargetId = target;
		}

		switch(action){
			case CreatureAction.WALK:
				// The agent and collider are switched back on here because a smash turns both off.
				if(!NavMeshAgent.enabled){
						NavMeshAgent.enabled = true;
				}
				if(GetComponent<Collider>()!=null) {
					GetComponent<Collider>().enabled = true;
				}

				mightBeStuck = false;
				var nextDest = GetNextDestination();

				SetCurrentDestination(nextDest);
			break;
			
			case CreatureAction.IDLE:
				if(GetComponent<Collider>()!=null) {
					GetComponent<Collider>().enabled = true;
				}
				lastChangeDir = Time.timeSinceLevelLoad;
				if(NavMeshAgent!=null  && NavMeshAgent.hasPath) {
					NavMeshAgent.Stop();
				}
				State = CreatureState.IDLE;
				// The float Range includes both ends, so the next wait is 3 to 6 seconds by
				// default.
				idleTime = UnityEngine.Random.Range(idleTimeMin, idleTimeMax);
				if(canAnimate) {
					modelAnimation.CrossFade(animIdleName);
				}
			break;
				
			case CreatureAction.SMASH:
				StartCoroutine(SmashSequence(obstac));
			break;

			case CreatureAction.ATTEND:
				if(GetComponent<Collider>()!=null) {
					GetComponent<Collider>().enabled = true;
				}
				NavMeshAgent.velocity = Vector3.zero;
				if(NavMeshAgent.isOnNavMesh)
					NavMeshAgent.Stop();
				else
					Debug.LogWarning(NavMeshAgent + " Not on navmesh");
				if(canAnimate) {
					modelAnimation.CrossFade(animIdleName);
				}
				State = CreatureState.ATTENTION;
			break;
		}
	}

	/// <summary>
	/// Stops the creature, points it at the obstacle, and pops its scale in over 0.4 s. It then
	/// plays the smash clip and steps the obstacle animation until it is destroyed, then re-enables
	/// the agent and goes idle.
	/// </summary>
	private IEnumerator SmashSequence(Obstacle obstac){
		if(GetComponent<Collider>()!=null) {
			GetComponent<Collider>().enabled = false;
		}
		NavMeshAgent.velocity = Vector3.zero;
		if(NavMeshAgent.isActiveAndEnabled)
			NavMeshAgent.Stop();

		// Inactive children are searched too, and only the first ObstacleAnimation is used. If
		// none is found, the coroutine ends with the collider off, the agent stopped and the state
		// unchanged.
		var oanimlist = obstac.GetComponentsInChildren<ObstacleAnimation>(true);
		
		if(oanimlist.Length == 0){
			
			Debug.LogError("No obstacleanim found on item: "+obstac.name);
			yield break;
		}
		var oanim = oanimlist[0];
		if(!oanim.gameObject.activeInHierarchy){
			Debug.LogWarning("Obstacle is disabled-ish..." + obstac.name);
		}
		
		var ld = oanim.GetCurTransform().position-transform.position;
		// Zeroing the height keeps the facing rotation to a turn about the vertical axis.
		ld.y = 0;
		var dir = Quaternion.LookRotation(ld,Vector3.up);
		transform.rotation = dir;

		var origscale = transform.localScale;
		transform.localScale = origscale*0.1f;
		iTween.ScaleTo(gameObject,iTween.Hash("scale",origscale,"time",0.4f));
		yield return new WaitForSeconds(0.4f);
		
		lastChangeDir = Time.timeSinceLevelLoad;
		// The agent stays disabled for the whole smash so navigation cannot move the creature
		// while it faces the obstacle.
		NavMeshAgent.enabled = false;
		idleTime = 5.0f;
		State = CreatureState.SMASHING;
		if(canAnimate) {
			modelAnimation.Play(animSmashName);
		}
		
		Transform curTrans = null;
		// Each pass advances one step, and re-aims only when the obstacle's current transform
		// changes. It waits for the step to finish, then yields one more frame.
		while(!oanim.IsTotallyDestroyed()){
			oanim.DoAnimationStep();
			if (oanim.GetCurTransform() != curTrans){
				curTrans = oanim.GetCurTransform();
				ld = oanim.GetCurTransform().position-transform.position;
				ld.y = 0;
				dir = Quaternion.LookRotation(ld,Vector3.up);
				iTween.RotateTo(gameObject,iTween.Hash("rotation",dir.eulerAngles,"time",0.3f));
			}
			while(oanim.isBusy){
				yield return null;
			}
			yield return null;
		}
		yield return null;
		NavMeshAgent.enabled = true;
		// Going idle first means OnSmashComplete listeners already see the IDLE state.
		DoAction(CreatureAction.IDLE, currentTargetId);
		if(OnSmashComplete != null) OnSmashComplete(this, currentTargetId);
	}
	
	public virtual void GoHome() {
		
		if(ParentBuildSlot==null) return;
		// The result is false when the home slot can't be fully reached. Toggling the agent off
		// around the move lets the creature be placed there directly.
		bool canGoHome = SetCurrentDestination(ParentBuildSlot.transform.position);
		if(!canGoHome){
			//warp back home if navmesh not reachable
			NavMeshAgent.enabled = false;
			transform.position = ParentBuildSlot.transform.position;
			NavMeshAgent.enabled = true;
		}	
	}

	bool mightBeStuck;
	float lastStuckTime;

	Vector3 lastPos = Vector3.zero;
	float actualVelocity{
		get{
			// This measures speed from the distance covered since the last Update, divided by this
			// frame's deltaTime.
			return Vector3.Distance(transform.position,lastPos) / Time.deltaTime;	
		}
	}
	public virtual void LookAtPosition(Vector3 position) {
		if(position.x!=float.PositiveInfinity && position.z!=float.PositiveInfinity){
			transform.LookAt(new Vector3(position.x, transform.position.y, position.z));
		}else{
			Debug.LogWarning("Infinity");
		}
	}

	#endregion
	
	#region protected methods
	protected virtual Vector3 GetNextDestination() {

		// When a home slot exists, roughly one walk in five heads home; otherwise the Area picks a
		// random point.
		if(UnityEngine.Random.value < 0.2f && ParentBuildSlot != null) {
			return ParentBuildSlot.transform.position;
		}
		return Area.GetRandomPosition();
	}

	public virtual Vector3 GetCurrentTargetDestination(){
		return NavMeshAgent.destination;
	}

	/// <summary>
	/// Returns true only if the agent accepted the path and its last corner lies within 1 unit of
	/// dest. A partial path ending short returns false, though the state may already be WALKING.
	/// When no path is set, the &amp;&amp; stops before path.corners is read.
	/// </summary>
	public bool SetCurrentDestination(Vector3 dest) {

		NavMeshPath path = new NavMeshPath();
		bool pathsetted = false;
		if(dest.x == float.PositiveInfinity || 
		   dest.y == float.PositiveInfinity || 
		   dest.z == float.PositiveInfinity){
			Debug.LogWarning("Infinity");	
			return false;
		}
		if(NavMesh.CalculatePath(transform.position, dest, -1, path)) {
			pathsetted = NavMeshAgent.isOnNavMesh ? NavMeshAgent.SetPath(path) : false;
			State = CreatureState.WALKING;
			if(canAnimate) {
				// A Walk clip is preferred and played at 1.2 times speed; a Move clip is the
				// fallback.
				if(modelAnimation.GetClip(animWalkName) != null) {
					modelAnimation.Play(animWalkName);
					modelAnimation[animWalkName].speed = 1.2f;
				}else if(modelAnimation.GetClip(animMoveName) != null) {
					modelAnimation.Play(animMoveName);
				}
			}
			if(NavMeshAgent.isOnNavMesh)
				NavMeshAgent.Resume();
		}
		return pathsetted && (Vector3.Distance(path.corners[path.corners.Length-1], dest) < 1);
	}
	#endregion

	public enum ESmashBehaviourType{
		POP,
		GROWSHRINK,
		WALKTO,
		IDLE,
	};
}
}

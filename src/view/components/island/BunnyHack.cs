/*
 * While the creature walks, gates the NavMeshAgent's speed by the current frame of the looping
 * walk clip, taken at 30 frames per second. The agent moves at moveSpeed only between
 * moveFrameStart and moveFrameEnd, and at stopSpeed otherwise.
 */
using UnityEngine;

namespace view.components.island {
	public class BunnyHack : MonoBehaviour {
		
		#region private vars
		private NavMeshAgent agent;
		private Creature creature;
		private Animation modelAnimation;
		#endregion

		#region protected vars
		protected string animWalkName;
		#endregion


		#region public vars
		public float moveSpeed = 40;
		public float stopSpeed;
		public int dbgCurFrame;
		public int moveFrameStart = 2;
		public int moveFrameEnd = 14;
		#endregion

		// Use this for initialization
		void Awake () {
			agent = GetComponent<NavMeshAgent>();
			creature = GetComponent<Creature>();
			modelAnimation = GetComponentInChildren<Animation>();
			
			// The object name must contain an underscore. For example, "abc_2" yields the clip
			// name "anim_abc_P_Walk".
			string creatureIdentifier = name.Substring(0, name.LastIndexOf("_"));
			animWalkName = "anim_" + creatureIdentifier + "_P_Walk";
		}
		
		// Update is called once per frame
		void Update () {
			if(creature.State == Creature.CreatureState.WALKING){
				var fakeTime = modelAnimation[animWalkName].time % modelAnimation[animWalkName].length;
				dbgCurFrame = (int)(fakeTime*30);
				// With the defaults, the window is 0.067 to 0.467 seconds into the cycle. At 0.2 s
				// (frame 6) the agent moves; at 0.05 s it uses stopSpeed.
				if(fakeTime < moveFrameStart/30f || fakeTime > moveFrameEnd/30f) {
					agent.speed = stopSpeed;
				}else{
					agent.speed = moveSpeed;
				}
			}
		}
	}
}

/*
 * Animates a fish with iTween. Start and Hide spin it to a random heading, over 0 to 2 seconds or
 * 5 to 9 whole seconds. Each spin then calls Appear, which starts an endless 3-unit vertical bob
 * and a continuous spin. Hide first stops all tweens and drops the fish to height 0.
 */
using UnityEngine;

namespace view.components.island {
	public class Fish : MonoBehaviour {
		public void Start(){
			iTween.RotateTo(gameObject, iTween.Hash("y", Random.Range(0, 360), "time",Random.Range(0.0f,2.0f), "oncompletetarget", gameObject, "oncomplete", "Appear"));
		}

		public void Hide(){
			iTween.Stop(gameObject);
			transform.position =  new Vector3(transform.position.x,0f,transform.position.z);
			iTween.RotateTo(gameObject, iTween.Hash("y", Random.Range(0, 360), "time",Random.Range(5,10), "oncompletetarget", gameObject, "oncomplete", "Appear"));
		}

		public void Appear(){
			iTween.MoveTo(gameObject, iTween.Hash("y",3,"time",1, "looptype", "pingPong","easetype",iTween.EaseType.easeInOutSine));
			iTween.RotateBy(gameObject, iTween.Hash("y",1,"time",6, "easetype", iTween.EaseType.linear, "looptype", "loop"));
		}
	}
}

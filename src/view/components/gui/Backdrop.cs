/*
 * A component whose Awake and event-trigger handlers all have empty bodies.
 */
using UnityEngine;

namespace view.components.gui {
	public class Backdrop : MonoBehaviour {
		// Use this for initialization
		public void Awake () {
		}
		
		public void UIEventTriggerOnRelease(){
		}		

		public void UIEventTriggerOnPress(){
		}		
	}
}

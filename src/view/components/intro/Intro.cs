/*
 * Raises OnNextButtonClicked whenever the mouse is pressed on the scene object named "Sphere2",
 * looked up again each frame.
 */
using UnityEngine;

namespace view.components.intro {
	public class Intro : SceneRoot, ISceneRoot {		
		public delegate void EventHandler();
		public event EventHandler OnNextButtonClicked;
		
		void Start () {
			Init();
		}
		
		void Update () {
			GameObject goNext = GameObject.Find("Sphere2");
			
			if (utils.MouseEvents.IsMouseDownOn(goNext))
				if(OnNextButtonClicked != null) OnNextButtonClicked();
		}
		
		public override void InitializeScene() {
		}
		
		public override void SetData(object data) {
		}
	}
}

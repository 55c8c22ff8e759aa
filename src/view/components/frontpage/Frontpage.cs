/*
 * Front screen root. Awake initialises the scene root and hides the canvas until EnableUI is
 * called. EnableUI wires the Play and Parents buttons: Play raises OnClick once, and Parents
 * raises OnParentsClick and opens the SDK policies. Update makes all three buttons non-interactive
 * on every frame that a PolicyBehaviour exists in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using view.components.sound;
using Cape.LegoSdk.Core;
using LEGO.CoreSDK.Legal.Unity;

namespace view.components.frontpage {
	public class Frontpage : SceneRoot, ISceneRoot {
		[SerializeField]
		private Canvas _mainCanvas;
		[SerializeField]
		private Button _playButton;
		[SerializeField]
		private Button _parentsButton;
		[SerializeField]
		private Text _parentsButtonText;
		[SerializeField]
		private Button _userPanelButton;

		public event EventHandler<EventArgs> OnClick;
		public event EventHandler<EventArgs> OnParentsClick;
		private bool _isPlayClicked;

		// Use this for initialization
		void Awake () {
			Init ();
			_mainCanvas.gameObject.SetActive (false);
		}

		public void DisableUI(){
			_mainCanvas.gameObject.SetActive (false);
		}
		
		public void EnableUI(){
			_mainCanvas.gameObject.SetActive (true);
			// Clearing listeners first stops repeated EnableUI calls from stacking handlers.
			_playButton.onClick.RemoveAllListeners ();
			_parentsButton.onClick.RemoveAllListeners ();
			_parentsButtonText.text = Localization.Get ("parents");
			_playButton.onClick.AddListener (() => {
				// With no OnClick subscriber, the click does nothing and the flag stays unset.
				if(OnClick != null){
					if(_isPlayClicked){
						return;
					}
					SoundManager.instance.PlaySound(SoundNames.FX_CLICK);

					SoundManager.instance.PlaySound(SoundNames.FX_START_GAME);
					// The flag is never reset in the code shown here, so later Play clicks are
					// ignored.
					_isPlayClicked = true;
					OnClick (this, null);
				}
			});

			_parentsButton.onClick.AddListener (() => {
				SoundManager.instance.PlaySound(SoundNames.FX_CLICK);
				if (OnParentsClick != null) {
					OnParentsClick (this, null);
				}
				LegoCoreSdk.Instance.ShowAllPolicies();
			});

		}

		protected override void Update() {
			base.Update();
			//Check if we are in parent gate, and disable button interaction
			bool isOpen = false;
			// FindObjectOfType searches the loaded scenes on every frame.
			PolicyBehaviour policy = UnityEngine.Object.FindObjectOfType<PolicyBehaviour>();
			if (policy != null) {
				isOpen = true;
			}
		
			_playButton.interactable = !isOpen;
			_parentsButton.interactable = !isOpen;
			_userPanelButton.interactable = !isOpen;
		}
	}
}

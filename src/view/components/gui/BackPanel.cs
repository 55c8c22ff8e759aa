/*
 * A back button that switches between back and zoom-out graphics and raises OnNavigateBack when
 * pressed, unless the model info panel is open.
 */
using UnityEngine;

namespace view.components.gui {
	public class BackPanel: MonoBehaviour {
		[SerializeField] private GameObject modelInfoPanel;
		[SerializeField] private UIWidget backButton;
		[SerializeField] private UISprite _backGraphic;
		[SerializeField] private UISprite _zoomOutGraphic;

		public enum BackState { BACK, ZOOM_OUT }

		public event MainGuiMediator.GuiEvent OnNavigateBack;

		public void ShowButtons(bool back, bool exit) {
			backButton.gameObject.SetActive(back);
		}

		public void SetState(BackState state) {
			switch (state) {
				case BackState.BACK:
					_backGraphic.gameObject.SetActive(true);
					_zoomOutGraphic.gameObject.SetActive(false);
					break;
				case BackState.ZOOM_OUT:
					_backGraphic.gameObject.SetActive(false);
					_zoomOutGraphic.gameObject.SetActive(true);
					break;
			}
		}

		public void OnBackButtonPress() {
			Debug.Log ("[BackPanel] > BackAllowed() = " + BackAllowed ());
			if (OnNavigateBack != null && BackAllowed()) {
				OnNavigateBack ();
			}
		}

		private bool BackAllowed() {
			// Without a model info panel, back navigation is always allowed; otherwise it is
			// blocked while that panel is active in the hierarchy.
			if (modelInfoPanel == null) {
				return true;
			}
			return !modelInfoPanel.activeInHierarchy;
		}
	}
}

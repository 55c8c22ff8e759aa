/*
 * Root GUI behaviour. Awake stores the static instance, activates the listed objects and makes
 * this object NGUI's fall-through receiver for presses no widget takes. It also calls Main.Startup
 * when the active scene is Bootstrap. OnPress and LateUpdate track whether such a fall-through
 * press is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace view.components.gui
{
	public class MainGui : MonoBehaviour
	{
		public static MainGui instance;

		public event MainGuiMediator.GuiEvent OnAllKnobsFixed;
		
		[SerializeField]
		private GameObject[] nessecaryEnabledObjects;
		
		public bool checkKnobFix;
		
		public void Awake()
		{
			instance = this;
			
			foreach (var ne in nessecaryEnabledObjects)
			{
				ne.gameObject.SetActive(true);
			}
			
			UICamera.fallThrough = gameObject;
			
			if (SceneManager.GetActiveScene().name == "Bootstrap")
			{
				Main.Startup();
			}
		}
		
		private bool fallThroughActive;
		private bool lateUpdateValue;

		
		public void OnPress(bool value)
		{
			// A press sets the flag at once, but a release is only queued. LateUpdate applies it,
			// so the flag stays true for the rest of the frame the release happens in.
			if (value) fallThroughActive = value;
			lateUpdateValue = value;
		}
		
		public void LateUpdate()
		{
			fallThroughActive = lateUpdateValue;
		}
		
		public bool IsFallThoughActive()
		{
			return fallThroughActive;
		}


	}
}

// Stand-in for UnityEngine.UI.Button (plain engine stand-in; onClick.Invoke() runs the listeners).
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : MonoBehaviour
	{
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public bool interactable { get; set; } = true;

		public class ButtonClickedEvent : UnityEvent
		{
		}
	}
}

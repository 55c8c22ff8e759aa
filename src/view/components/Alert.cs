using System;
using UnityEngine;

namespace view.components
{
	/// <summary>
	/// One alert box. It shows its message on a UILabel below it when it has one, and raises
	/// OnClose when it is closed, after which it is gone.
	/// </summary>
	public class Alert : MonoBehaviour
	{
		public event EventHandler OnClose;

		public string message { get; private set; }

		public void Show(string message)
		{
			this.message = message;
			UILabel label = GetComponentInChildren<UILabel>(true);
			if (label != null)
			{
				label.text = message;
			}
			gameObject.SetActive(true);
		}

		public void Close()
		{
			if (OnClose != null)
			{
				OnClose(this, EventArgs.Empty);
			}
			Destroy(gameObject);
		}
	}
}

using UnityEngine;

namespace render
{
	/// <summary>
	/// The camera that draws the builder's ghost model (its own layers) into the RenderTexture
	/// shown on the target planes. It follows the main camera so the ghost lines up with the
	/// real model, and draws only while switched on.
	/// </summary>
	public class GhostModelCamera : MonoBehaviour
	{
		private Camera ghostCamera;

		public void Awake()
		{
			GetCamera();
		}

		// Also asked before Awake when the builder switches it while it is still inactive.
		Camera GetCamera()
		{
			if (ghostCamera == null)
			{
				ghostCamera = GetComponent<Camera>();
				if (ghostCamera == null)
				{
					ghostCamera = gameObject.AddComponent<Camera>();
				}
			}
			return ghostCamera;
		}

		public void SetActive(bool value)
		{
			GetCamera().enabled = value;
			if (value)
			{
				FollowMainCamera();
			}
		}

		public void LateUpdate()
		{
			if (GetCamera().enabled)
			{
				FollowMainCamera();
			}
		}

		void FollowMainCamera()
		{
			Camera main = Camera.main;
			if (main == null || main == ghostCamera)
				return;
			transform.position = main.transform.position;
			transform.rotation = main.transform.rotation;
			ghostCamera.fieldOfView = main.fieldOfView;
		}
	}
}

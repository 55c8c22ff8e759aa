using PureMVC.Patterns;
using UnityEngine;
using model.vo;

namespace view
{
	/// <summary>
	/// Base of the mediators of playable scenes: relays the scene root's device back key as
	/// "deviceBack" and changes sound group volumes.
	/// </summary>
	public class StandardMediator : Mediator
	{
		private SceneRoot sceneRoot;

		public StandardMediator(string mediatorName, object viewComponent) : base(mediatorName, viewComponent)
		{
			GameObject root = viewComponent as GameObject;
			sceneRoot = root != null ? root.GetComponent<SceneRoot>() : null;
			if (sceneRoot != null)
			{
				sceneRoot.DeviceBackClicked += SceneRoot_DeviceBackClicked;
			}
		}

		protected void SetSoundGroupVolume(string groupId, float volume)
		{
			SoundVO soundVO = new SoundVO(string.Empty);
			soundVO.groupId = groupId;
			soundVO.volume = volume;
			SendNotification("ChangeSound", soundVO);
		}

		public override void OnRemove()
		{
			if (sceneRoot != null)
			{
				sceneRoot.DeviceBackClicked -= SceneRoot_DeviceBackClicked;
			}
			ViewComponent = null;
		}

		/// <summary>
		/// Back is ignored while the loader is showing, as on the title screen.
		/// </summary>
		private void SceneRoot_DeviceBackClicked()
		{
			MainGuiMediator mainGui = Facade.RetrieveMediator<MainGuiMediator>();
			if (mainGui == null || !mainGui.IsLoaderPanelShown())
			{
				SendNotification("deviceBack");
			}
		}
	}
}

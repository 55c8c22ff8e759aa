using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;
using model.vo;

namespace controller
{
	/// <summary>
	/// Loads the scene named by the ChangeSceneVO body through the navigation.
	/// </summary>
	public class ChangeSceneCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			ChangeSceneVO changeSceneVO = note.Body as ChangeSceneVO;
			Facade.RetrieveProxy<NavigationProxy>().LoadScene(changeSceneVO.SceneId);
		}
	}
}

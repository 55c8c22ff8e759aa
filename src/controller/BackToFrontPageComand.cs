using PureMVC.Interfaces;
using PureMVC.Patterns;
using Scripts.Core;
using model;
using model.vo;

namespace controller
{
	/// <summary>
	/// Leaves the island for the title screen, saving the game on the way. The title screen loads
	/// the save again, into a game reset here.
	/// </summary>
	public class BackToFrontPageComand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			// The scene change tears the island down first, which writes its state into the world
			// that is saved next.
			ChangeSceneVO changeSceneVO = new ChangeSceneVO();
			changeSceneVO.SceneId = SceneNames.Frontpage;
			SendNotification("changeScene", changeSceneVO);

			Facade.RetrieveProxy<SaveLoadProxy>().Save();
			SwitchUserCommand.ResetGame(Facade);
		}
	}
}

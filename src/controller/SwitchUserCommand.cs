using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using model;

namespace controller
{
	/// <summary>
	/// Makes the SavegameSlot body the current user and loads that user's game, staying on the
	/// title screen. The slot that was current keeps its game; choosing the current slot again
	/// starts its game over from its save (or from scratch when it has none).
	/// </summary>
	public class SwitchUserCommand : SimpleCommand
	{
		public override void Execute(INotification note)
		{
			SavegameSlot slot = note.Body as SavegameSlot;
			SavegameSlotsProxy slotsProxy = Facade.RetrieveProxy<SavegameSlotsProxy>();
			SaveLoadProxy saveLoadProxy = Facade.RetrieveProxy<SaveLoadProxy>();

			if (slot != slotsProxy.CurrentSlot)
			{
				saveLoadProxy.Save();
				slotsProxy.CurrentSlot = slot;
			}

			ResetGame(Facade);
			saveLoadProxy.Load(false);
		}

		/// <summary>
		/// Starts the game in memory over from the sitemap, as on the first start. A save then
		/// loads into a fresh world, so what it leaves out is not kept from the last one.
		/// </summary>
		public static void ResetGame(IFacade facade)
		{
			// Emptied first, since rebuilding the world hands out the rewards of missions that
			// have no goals.
			facade.RetrieveProxy<PlayerProxy>().SetAllowedModelIds(new List<string>());
			facade.RetrieveProxy<AchivementProxy>().Reset();
			facade.RetrieveProxy<SitemapAndLoginProxy>().ResetGameState();
			facade.RetrieveProxy<WorldProxy>().ResetState();
			facade.RetrieveProxy<BuildStateProxy>().ResetCameraPositionVO();
		}
	}
}

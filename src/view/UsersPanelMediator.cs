using PureMVC.Patterns;
using UnityEngine;
using model;
using view.components.gui.users;

namespace view
{
	/// <summary>
	/// Drives the title screen's users panel from the save slots: choosing a slot switches user,
	/// deleting a slot removes its saved game.
	/// </summary>
	public class UsersPanelMediator : Mediator
	{
		public new const string NAME = "UsersPanelMediator";

		private SavegameSlotsProxy slotsProxy;

		public UsersPanelMediator(object viewComponent) : base(NAME, viewComponent)
		{
		}

		public override void OnRegister()
		{
			base.OnRegister();
			slotsProxy = Facade.RetrieveProxy<SavegameSlotsProxy>();
			GetUsersPanel().OnChoose += UsersPanel_OnChoose;
			GetUsersPanel().OnDelete += UsersPanel_OnDelete;
			UpdateUsersPanel();
		}

		public bool UsersPanelIsShown()
		{
			return GetUsersPanel().IsShown();
		}

		private void UsersPanel_OnChoose(SavegameSlot slot)
		{
			if (slot != slotsProxy.CurrentSlot)
			{
				SendNotification("switchUser", slot);
				UpdateUsersPanel();
			}
			GetUsersPanel().Hide();
		}

		private void UsersPanel_OnDelete(SavegameSlot slot)
		{
			Facade.RetrieveProxy<SaveLoadProxy>().RemoveSavedGame(slot.Id);
			if (slot == slotsProxy.CurrentSlot)
			{
				// The deleted game is still the one in memory, so the slot starts over.
				SendNotification("switchUser", slot);
			}
			else
			{
				slot.State = SavegameSlot.SavegameState.Add;
			}
			UpdateUsersPanel();
		}

		private void UpdateUsersPanel()
		{
			GetUsersPanel().SetSlots(slotsProxy.GetEntries(), slotsProxy.CurrentSlot);
		}

		private UsersPanel GetUsersPanel()
		{
			return (ViewComponent as GameObject).GetComponent<UsersPanel>();
		}

		public override void OnRemove()
		{
			GetUsersPanel().OnChoose -= UsersPanel_OnChoose;
			GetUsersPanel().OnDelete -= UsersPanel_OnDelete;
			ViewComponent = null;
		}
	}
}

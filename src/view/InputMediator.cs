/*
 * Relays events from an input handler on the view GameObject into the notification system as
 * "input" notifications. The main GUI mediator's permissions gate each one. The mediator listens
 * to no notifications itself.
 */
using UnityEngine;
using System.Collections.Generic;
using PureMVC.Patterns;
using PureMVC.Interfaces;

namespace view
{
	public class InputMediator : Mediator, IMediator
	{
		// Cannonical name of the Mediator
		public new const string NAME = "InputMediator";
		private view.components.input.InputHandler touchInputHandler;

		public InputMediator(object viewComponent) : base(NAME, viewComponent)
		{
			// The view component must be a GameObject carrying the handler; subscribing here makes
			// events flow from construction on.
			touchInputHandler = (viewComponent as GameObject).GetComponent<view.components.input.InputHandler>();
			touchInputHandler.OnNewInput += OnNewInputHandler;
		}
		
		public override void OnRegister ()
		{
			base.OnRegister();
		}
	

		public override IList<string> ListNotificationInterests()
		{
			IList<string> interests = new List<string>();
			return interests;
		}
		
		public override void HandleNotification(PureMVC.Interfaces.INotification note)
		{
			switch ( note.Name )
			{
			}
		}

		GameObject GetGameObject()
		{
			return ViewComponent as GameObject;
		}

		public override void OnRemove()
		{
			ViewComponent = null;
		}

		private void OnNewInputHandler(model.vo.InputVO inputVO)
		{
			var gameUiMediator = Facade.RetrieveMediator<MainGuiMediator>();
			// Any input passes while press/release is disallowed. When it is allowed, just zoom
			// input passes, and only if zoom is allowed.
			if (!gameUiMediator.allowPressRelease() || (inputVO.type == model.vo.InputVO.INPUT_TYPE.ZOOM && gameUiMediator.allowZoom()))
			{				
				SendNotification("input", inputVO);
			}
		}
	}
}

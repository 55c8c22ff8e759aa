/*
 * Keeps the loader GameObject alive across scene loads. It registers for load-start and
 * models-loaded notifications, whose branches take no action.
 */
using UnityEngine;
using System.Collections.Generic;
using PureMVC.Patterns;
using PureMVC.Interfaces;

namespace view
{
	public class LoaderMediator : Mediator, IMediator
	{
		// Cannonical name of the Mediator
		public new const string NAME = "LoaderMediator";

		public LoaderMediator(object viewComponent) : base(NAME, viewComponent)
		{	
		}
		
		public override void OnRegister ()
		{
			base.OnRegister();
			// Runs after base registration, so the object survives each later scene change instead
			// of being destroyed with its scene.
			GameObject.DontDestroyOnLoad(GetGameObject());
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> interests = new List<string>();
			interests.Add("onSceneLoadStart");
			interests.Add("onSceneModelsLoaded");
			return interests;
		}
		
		public override void HandleNotification(PureMVC.Interfaces.INotification note)
		{				
			switch ( note.Name )
			{
				case "onSceneLoadStart":
					break;
				case "onSceneModelsLoaded":
					break;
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
	}
}

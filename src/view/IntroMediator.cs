/*
 * Connects the intro screen component to the notification system. It initializes the scene and
 * loads its XML data on scene notifications, and turns the next-button click into a scene change.
 * The click subscription is made in OnRegister and undone in OnRemove, both on the Intro component
 * of the same GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

using PureMVC.Patterns;
using PureMVC.Interfaces;
using model.vo;

namespace view
{
	public class IntroMediator : Mediator, IMediator
		{
		// Cannonical name of the Mediator
		public new const string NAME = "IntroMediator";
		
		public IntroMediator(object viewComponent) : base( NAME, viewComponent )
		{
		}
		
		public override void OnRegister()
		{
			base.OnRegister();
			view.components.intro.Intro intro = GetGameObject().GetComponent<view.components.intro.Intro>();
			intro.OnNextButtonClicked += NextButtonClicked;
		}

		public override IList<string> ListNotificationInterests()
		{
			IList<string> interests = new List<string>();
			interests.Add("onSceneChanged");
			interests.Add("onSceneLoadComplete");
			return interests;
		}
		
		public override void HandleNotification(PureMVC.Interfaces.INotification note)
		{
			switch ( note.Name )
			{
				case "onSceneChanged":
					GetScriptComponent().InitializeScene();
					break;
				case "onSceneLoadComplete":
					// The body must be a SceneDataVO; the cast throws otherwise.
					GetScriptComponent().SetData (((SceneDataVO)note.Body).XMLData );
					break;
			}
		}

		ISceneRoot GetScriptComponent()
		{
			return GetGameObject().GetComponent<view.components.intro.Intro>();
		}

		GameObject GetGameObject()
		{
			return ViewComponent as GameObject;
		}

		public override void OnRemove()
		{
			// The component comes back typed as ISceneRoot, so it is cast to Intro to reach its
			// event.
			var script = (view.components.intro.Intro)GetScriptComponent();
			script.OnNextButtonClicked -= NextButtonClicked;
			ViewComponent = null;
		}

		void NextButtonClicked()
		{
			var sceneVO = new ChangeSceneVO();
			// The target scene id is fixed, so this button always leads to "about".
			sceneVO.SceneId = "about";
			SendNotification("changeScene", sceneVO);
		}
	}
}

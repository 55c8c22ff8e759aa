/*
 * Drives the title screen. The constructor hooks the scene's device back button when a SceneRoot
 * is present. OnRegister wires the play and parents buttons, registers a UsersPanelMediator,
 * checks island mission status and loads the save. Play tracks an event and sends "changeScene"
 * with the current island id, and that same notification removes the users panel mediator. Scene
 * load notifications disable the UI, and scene start notifications enable it again.
 */
using System;
using System.Collections.Generic;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using UnityEngine;
using PathologicalGames;
using Vectrosity;
using view.components;
using view.sound;
using view.components.atoms;
using utils;
using view.extensions;
using view.effects;
using Events;
using model;
using LegoSDK;
using LegoSDK.Events;
using model.vo.legomodel;
using view.components.gui.building;
using model.vo;
using view.components.frontpage;
using model.vo.gui;
using view.components.gui;
using view.components.gui.users;


namespace view {
    public class FrontpageMediator : Mediator
    {

    	public const string NAME = "FrontpageMediator";

        /// <summary>
        /// The back button is hooked here, not in OnRegister. Without a SceneRoot on the view
        /// component, back presses are not handled.
        /// </summary>
        public FrontpageMediator( object viewComponent ) : base(NAME, viewComponent){
			SceneRoot sr = (viewComponent as GameObject).GetComponent<SceneRoot>();
			if(sr != null)
			{
				sr.DeviceBackClicked += SceneRoot_DeviceBackClicked;
			}
		}
     
        public override void OnRegister ()
        {
 			base.OnRegister();

 			GetScriptComponent().OnClick += OnPlayButtonPressed;
 			GetScriptComponent().OnParentsClick += OnParentButtonPressed;

 			// FindObjectOfType returns the first active UsersPanel it finds, so one must exist in
 			// the scene.
 			UsersPanel up = Component.FindObjectOfType<UsersPanel>();
			Facade.RegisterMediator(new UsersPanelMediator(up.gameObject));

 			WorldProxy world = Facade.RetrieveProxy<WorldProxy>("WorldProxy");
 			world.CheckIslandsMissionStatus();

			SaveLoadProxy save = Facade.RetrieveProxy<SaveLoadProxy>();
			save.Load(false);
 		}
		
		private void OnPlayButtonPressed(object sender, System.EventArgs e)
		{
			TrackingProxy propy = Facade.RetrieveProxy<TrackingProxy>();
			propy.TrackEvent("TitleScreen Play", false);
			WorldProxy world = Facade.RetrieveProxy<WorldProxy>();
			ChangeSceneVO sceneVO = new ChangeSceneVO();
			sceneVO.SceneId = world.currentIslandId;
			SendNotification("changeScene", sceneVO);
		}

		private void OnParentButtonPressed(object sender, System.EventArgs e)
		{
			TrackingProxy propy = Facade.RetrieveProxy<TrackingProxy>();
			propy.TrackEvent("Parents Open", false);
		}
         
         public override IList<string> ListNotificationInterests()
         {
             IList<string> notificationList = new List<string>();
             notificationList.Add("changeScene");
			 notificationList.Add("onSceneChanged");
			 notificationList.Add("onSceneStart");
			 notificationList.Add("onSceneLoadStart");
			 notificationList.Add("deviceBack");
             return notificationList;
         }
         
         public override void HandleNotification( INotification note )
         {
             switch (note.Name) 
             {
				  case "changeScene":
				  		// Leaving the front page removes the users panel mediator. The check stops
				  		// a repeated notification from removing it twice.
				  		if(this.Facade.HasMediator(UsersPanelMediator.NAME))
				  		{
							this.Facade.RemoveMediator(UsersPanelMediator.NAME);
						}
				  		break;
				  case "onSceneChanged":
				  		// Once the scene has changed, starts the looping "build_loop" sound with a
				  		// fade time set.
				  		SoundVO sound = new SoundVO("build_loop");
     					sound.loop = true;
     					sound.fadeTime = 3;
     					SendNotification("StartSound", sound);
								
						break;
				  case "onSceneStart":
				  		GetScriptComponent().EnableUI();
						break;
				  case "onSceneLoadStart":
				  		GetScriptComponent().DisableUI();
						break;
				case "deviceBack":
					// In the editor the back press is ignored. On a device the app quits only when
					// the users panel is hidden.
					if(!Application.isEditor)
					{
						if(!Facade.RetrieveMediator<UsersPanelMediator>().UsersPanelIsShown())
						{
							Application.Quit();
						}
					}
					break;
             }
         }
 		
        new private view.components.frontpage.Frontpage GetScriptComponent()
        {
            return GetGameObject().GetComponent<view.components.frontpage.Frontpage>();
        }
        
        private GameObject GetGameObject()
		{
			return ViewComponent as GameObject;
		}

        public override void OnRemove() {
			this.ViewComponent = null;
		}

		/// <summary>
		/// Back presses are swallowed while the main GUI's loader panel is shown; otherwise they
		/// become a "deviceBack" notification.
		/// </summary>
		void SceneRoot_DeviceBackClicked ()
		{
			if(!Facade.RetrieveMediator<MainGuiMediator>().IsLoaderPanelShown())
			{
				SendNotification("deviceBack");
			}
		}
    }
}

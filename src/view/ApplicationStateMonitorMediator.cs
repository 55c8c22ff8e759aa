/*
 * Saves game state whenever the application is paused. Registration subscribes to the
 * ApplicationStateMonitor component on the mediated GameObject. Each pause event retrieves the
 * SaveLoadProxy from the facade and calls Save. The mediator listens to no notifications, and
 * removal only clears the view component.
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
using LegoSDK;
using LegoSDK.Events;
using model.vo.legomodel;
using view.components.gui.building;
using model;

namespace view {
    public class ApplicationStateMonitorMediator : Mediator
    {
    	public const string NAME = "ApplicationStateMonitorMediator";

        public ApplicationStateMonitorMediator( object viewComponent ) : base(NAME, viewComponent){}
     
         public override void OnRegister ()
        {
 			base.OnRegister();
 			
 			GetScriptComponent().OnApplicationPaused += ApplicationStateMonitorMediator_OnApplicationPaused;
 			
 		}
		
		private void ApplicationStateMonitorMediator_OnApplicationPaused(object sender, System.EventArgs e)
		{
			// The proxy is looked up at pause time, so it only has to be registered before the
			// first pause.
			SaveLoadProxy save = Facade.RetrieveProxy<SaveLoadProxy>();
			save.Save();
		}
         
         public override IList<string> ListNotificationInterests(){
             IList<string> notificationList = new List<string>();
             return notificationList;
         }
         
         public override void HandleNotification( INotification note ){
             switch (note.Name) {
               default:
                 break;
             }
         }
 		
        /// <summary>
        /// Fetches the monitor component on every call, so the view component must be a GameObject
        /// that has one.
        /// </summary>
        new private view.components.ApplicationStateMonitor GetScriptComponent()
        {
            return GetGameObject().GetComponent<view.components.ApplicationStateMonitor>();
        }

        private GameObject GetGameObject()
		{
			return ViewComponent as GameObject;
		}

        public override void OnRemove() {
			this.ViewComponent = null;
		}

    }
}

/*
 * Mediates an Alert on a GameObject under PureMVC. On registration it subscribes to the alert's
 * close event. Closing the alert removes this mediator from the facade, and its OnRemove then
 * drops the view component reference. The "alert" notification is listed as an interest but is
 * handled with no action.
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
using LegoNamedEvents = Events.LegoNamedEvents;

namespace view {
    public class AlertMediator : Mediator
    {
    	public const string NAME = "AlertMediator";

        public AlertMediator( object viewComponent ) : base(NAME, viewComponent){}
     
         public override void OnRegister ()
        {
 			base.OnRegister();

 			AlertBox().OnClose += Alert_OnClose;
 		}

 		private void Alert_OnClose(object sender, EventArgs e)
 		{
 			this.Facade.RemoveMediator(NAME);
		}

         public override IList<string> ListNotificationInterests()
         {
             IList<string> notificationList = new List<string>();
             
             notificationList.Add("alert");

             return notificationList;
         }
         
         public override void HandleNotification( INotification note )
         {
             switch (note.Name) 
             {
                 case "alert":
                     break;
             }
         }

        /// <summary>
        /// Looks up the Alert on every call, so the view component must be a GameObject that
        /// carries one.
        /// </summary>
        private Alert AlertBox()
        {
        	GameObject obj = this.ViewComponent as GameObject;
        	return obj.GetComponent<Alert>();
        }


        public override void OnRemove()
		{
			this.ViewComponent = null;
		}
    }
}

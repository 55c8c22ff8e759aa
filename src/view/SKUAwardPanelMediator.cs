/*
 * Drives the SKU award panel. On registration it hooks the panel's two animation events and hides
 * the panel. Show fills the panel for a reward and opens it. Each single-animation event is passed
 * on to MainGuiMediator. The all-done event hides the panel again and tells IslandMediator, and
 * Show raises that step itself when the SKU has no models.
 */
using System;
using System.Collections.Generic;
using PureMVC.Patterns;
using UnityEngine;
using model;
using model.vo.island;
using model.vo.legomodel;
using view.components;

namespace view
{
	/// <summary>
	/// Shows the models of an awarded SKU on the SKU award panel, flashes the blueprint button as
	/// each one lands and lets the island go on once all have.
	/// </summary>
	public class SKUAwardPanelMediator : Mediator
	{
		public new const string NAME = "SKUAwardPanelMediator";

		public SKUAwardPanelMediator(object viewComponent) : base(NAME, viewComponent)
		{
		}

		public override void OnRegister()
		{
			base.OnRegister();
			// Both handlers are hooked once per registration, before the panel is hidden, so they
			// are in place before any Show call.
			GetPanel().OnSingleAwardAnimationComplete += Panel_OnSingleAwardAnimationComplete;
			GetPanel().OnAllAwardAnimationComplete += Panel_OnAllAwardAnimationComplete;
			GetPanel().gameObject.SetActive(false);
		}

		public void Show(RewardData reward)
		{
			List<ModelGameData> models = Facade.RetrieveProxy<WorldProxy>().GetModelDataBySKU(reward.skuId);
			SKUAwardPanel panel = GetPanel();
			panel.Reward = reward;
			panel.gameObject.SetActive(true);
			panel.Show(models);
			// With no models there is no animation to wait for, so the all-done handler runs at
			// once: the panel that was just opened is hidden again and the island is told right
			// away.
			if (models.Count == 0)
			{
				Panel_OnAllAwardAnimationComplete(panel, null);
			}
		}

		private void Panel_OnSingleAwardAnimationComplete(object sender, EventArgs e)
		{
			MainGuiMediator mainGui = Facade.RetrieveMediator<MainGuiMediator>();
			// MainGuiMediator may not be registered; in that case the notice is dropped without
			// error.
			if (mainGui != null)
			{
				mainGui.OnSingleSKURewardAnimationDone();
			}
		}

		private void Panel_OnAllAwardAnimationComplete(object sender, EventArgs e)
		{
			// The panel is hidden before IslandMediator is told, so the island's reaction never
			// sees the panel still open.
			GetPanel().gameObject.SetActive(false);
			IslandMediator islandMediator = Facade.RetrieveMediator<IslandMediator>();
			if (islandMediator != null)
			{
				islandMediator.OnSKURewardAnimationDone();
			}
		}

		private SKUAwardPanel GetPanel()
		{
			// ViewComponent must be a GameObject that carries an SKUAwardPanel; any other object
			// makes the as-cast null, and the GetComponent call then throws.
			return (ViewComponent as GameObject).GetComponent<SKUAwardPanel>();
		}

		public override void OnRemove()
		{
			// This clears the view reference, and every other method reaches the panel through
			// ViewComponent, so they can only work before this runs.
			ViewComponent = null;
		}
	}
}

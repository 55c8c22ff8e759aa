/*
 * Runs a row of award cards and reports when each one and then all of them finish. Show pairs each
 * item with the serialized card at the same index, resets it, and starts it 0.25 s after the
 * previous one. Each card's done event comes back to AwardItem_OnAnimationDone, which counts
 * completions.
 */
using model.vo.island;
using model.vo.legomodel;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace view.components
{
	public class SKUAwardPanel : MonoBehaviour
	{
		public event EventHandler<EventArgs> OnSingleAwardAnimationComplete;
		public event EventHandler<EventArgs> OnAllAwardAnimationComplete;

		public RewardData Reward
		{
			get;
			set;
		}

		[SerializeField]
		private List<SKUAwardItem> _awardItems = new List<SKUAwardItem>();
		private int _itemsCompleted;
		private int _itemsShown;

		public void Show(List<ModelGameData> items)
		{
			_itemsCompleted = 0;
			// Cards are taken by index, so items.Count must not exceed the number of serialized
			// cards.
			_itemsShown = items.Count;
			for (int i = 0; i < items.Count; i++)
			{
				ModelGameData item = items[i];
				SKUAwardItem awardItem = _awardItems[i];
				awardItem.Reset();
				// Removing before adding keeps one subscription when the same card is reused
				// across several Show calls.
				awardItem.OnAnimationDone -= AwardItem_OnAnimationDone;
				awardItem.OnAnimationDone += AwardItem_OnAnimationDone;
				awardItem.Show(item, i * 0.25f);
			}
		}

		private void AwardItem_OnAnimationDone(object sender, EventArgs e)
		{
			if (OnSingleAwardAnimationComplete != null)
				OnSingleAwardAnimationComplete(this, null);
			// The counter rises on every call but the last; with 3 items, the first two calls
			// bring it to 2 and the third raises the all-complete event.
			if (_itemsCompleted == _itemsShown - 1)
			{
				if (OnAllAwardAnimationComplete != null)
					OnAllAwardAnimationComplete(this, null);
			}
			else
			{
				_itemsCompleted++;
			}
		}
	}
}

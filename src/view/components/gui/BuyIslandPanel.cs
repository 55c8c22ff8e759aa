/*
 * Modal panel offering an island for purchase. Show stores the island id, activates the panel and
 * backdrop, shows the 3D reward and the cost, and shows either the buy button or the cannot-afford
 * widget. Both buttons end in Close, which raises CloseClicked and hides everything again.
 */
using UnityEngine;
using System;
using view.components.sound;

namespace view.components.gui
{
	public class BuyIslandPanel : MonoBehaviour
	{
		public event Action<string> BuyIslandClicked;
		public event Action CloseClicked;

		[SerializeField]
		private IslandRewardDisplay islandReward3D;
		[SerializeField]
		private UIWidget cantAffordWidget;
		[SerializeField]
		private BuildButton buyButton;
		[SerializeField]
		private BuildButton closeButton;
		[SerializeField]
		private UILabel costLabel;
		[SerializeField]
		private Backdrop backDrop;

		private string islandId;

		private void Start()
		{
			// Subscribes in Start, so if Show runs before this panel's first Start, the buttons
			// have no handlers yet.
			closeButton.OnRelease += CloseButton_OnRelease;
			buyButton.OnRelease += BuyButton_OnRelease;
		}

		public void Show(string islandToShowId, bool canAfford, int cost)
		{
			islandId = islandToShowId;

			gameObject.SetActive(true);
			backDrop.gameObject.SetActive(true);

			islandReward3D.DisplayIslandReward(islandId);

			// Only one of the two is shown, so an unaffordable island gives no way to buy.
			cantAffordWidget.gameObject.SetActive(!canAfford);
			buyButton.gameObject.SetActive(canAfford);

			costLabel.text = cost.ToString();
		}

		public bool IsOpen()
		{
			return gameObject.activeSelf;
		}

		public void Close()
		{
			//calling back
			if (CloseClicked != null)
			{
				CloseClicked();
			}

			gameObject.SetActive(false);
			backDrop.gameObject.SetActive(false);

			islandReward3D.HideIslandReward();
		}

		private void OnBuyIslandClicked()
		{
			SoundManager.instance.PlaySound(SoundNames.FX_BUY_ISLAND);

			//calling back
			if (BuyIslandClicked != null)
			{
				BuyIslandClicked(islandId);
			}
		}

		/// <summary>
		/// BuyIslandClicked fires before Close, so a purchase is followed by a CloseClicked
		/// callback as well.
		/// </summary>
		private void BuyButton_OnRelease(string id)
		{
			OnBuyIslandClicked();
			Close();
		}

		private void CloseButton_OnRelease(string id)
		{
			Close();
		}
	}
}

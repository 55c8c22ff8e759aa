using model.vo;
using PureMVC.Patterns;
using UnityEngine;

namespace model
{
	/// <summary>
	/// The player's brick wallet. Every change sends "economy_changed" with an EconomyVO holding
	/// the amount before and after.
	/// </summary>
	public class EconomyProxy : Proxy
	{
		public new const string NAME = "EconomyProxy";

		private int bricks;

		public EconomyProxy() : base(NAME)
		{
		}

		public int currentBricks
		{
			get { return bricks; }
		}

		public void SetBricks(int amount)
		{
			EconomyVO economyVO = new EconomyVO();
			economyVO.brickAmountBefore = bricks;
			bricks = amount;
			economyVO.brickAmountNow = bricks;
			SendNotification("economy_changed", economyVO);
		}

		/// <summary>
		/// Bricks earned in the game; they also count towards the bricks-collected achievements.
		/// </summary>
		public void AddBricks(int amount)
		{
			SetBricks(bricks + amount);

			AchivementProxy achivementProxy = Facade.RetrieveProxy<AchivementProxy>();
			if (achivementProxy != null)
			{
				achivementProxy.AddBricksCollected(amount);
			}
		}

		/// <summary>
		/// Spends bricks; the wallet never goes below zero.
		/// </summary>
		public void UseBricks(int amount)
		{
			SetBricks(Mathf.Max(0, bricks - amount));
		}
	}
}

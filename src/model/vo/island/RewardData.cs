using System.Linq;
using System.Xml.Linq;
using model.vo.state;

namespace model.vo.island
{
	/// <summary>
	/// One reward of a mission. Its type follows from which fields are set, unless it is given
	/// explicitly (XML "type" attribute, saved state or the setter).
	/// </summary>
	public class RewardData
	{
		private RewardEnum.REWARDTYPE _type;
		private bool typeIsSet;

		public RewardData()
		{
			modelId = new string[0];
			slotId = new string[0];
			islandId = new string[0];
			exitId = new string[0];
			obstacleId = new string[0];
			decorationId = new string[0];
			skuId = string.Empty;
			activate = true;
		}

		public RewardData(XElement data) : this()
		{
			brickAmount = int.Parse(data.AttributeValueOrDefault("brick-amount", "0"));
			modelId = data.AttributeValueOrDefault("model-id").AsStringArray();
			slotId = data.AttributeValueOrDefault("slot-id").AsStringArray();
			islandId = data.AttributeValueOrDefault("island-id").AsStringArray();
			exitId = data.AttributeValueOrDefault("exit-id").AsStringArray();
			obstacleId = data.AttributeValueOrDefault("obstacle-id").AsStringArray();
			decorationId = data.AttributeValueOrDefault("decoration-id").AsStringArray();
			skuId = data.AttributeValueOrDefault("sku-id");
			autoAward = data.AttributeValueAsBoolean("auto-award");
			activate = data.AttributeValueAsBoolean("activate", true);
			autoBrokenModules = int.Parse(data.AttributeValueOrDefault("broken-modules", "0"));
			rewardTargetBuildSlot = data.AttributeValueOrDefault("target-slot", null);
			rewardTargetObstacle = data.AttributeValueOrDefault("target-obstacle", null);
			rewardTargetCelebration = data.AttributeValueOrDefault("target-celebration", null);
			if (data.Attribute("type") != null)
			{
				type = RewardEnum.ParseRewardType(data.Attribute("type").Value);
			}
		}

		/// <summary>
		/// Without an explicit type: an SKU id makes SKU, then decorations, islands, exits and
		/// obstacles give their own type, slots with a model AUTOBUILD, slots alone SLOT, a model
		/// alone BLUEPRINT, and nothing but bricks BRICKS.
		/// </summary>
		public RewardEnum.REWARDTYPE type
		{
			get
			{
				if (typeIsSet) return _type;
				if (!string.IsNullOrEmpty(skuId)) return RewardEnum.REWARDTYPE.SKU;
				if (decorationId.Length > 0) return RewardEnum.REWARDTYPE.DECORATION;
				if (islandId.Length > 0) return RewardEnum.REWARDTYPE.ISLAND;
				if (exitId.Length > 0) return RewardEnum.REWARDTYPE.EXIT;
				if (obstacleId.Length > 0) return RewardEnum.REWARDTYPE.OBSTACLE;
				if (slotId.Length > 0) return modelId.Length > 0 ? RewardEnum.REWARDTYPE.AUTOBUILD : RewardEnum.REWARDTYPE.SLOT;
				if (modelId.Length > 0) return RewardEnum.REWARDTYPE.BLUEPRINT;
				return RewardEnum.REWARDTYPE.BRICKS;
			}
			set
			{
				_type = value;
				typeIsSet = true;
			}
		}

		public bool hasBeenAwarded { get; set; }

		/// <summary>
		/// Given at once when the mission completes, instead of waiting for the player.
		/// </summary>
		public bool autoAward { get; set; }

		public int brickAmount { get; set; }

		public string[] modelId { get; set; }

		/// <summary>
		/// Slot ids of this island, or "islandId:slotId" for another island.
		/// </summary>
		public string[] slotId { get; set; }

		public string[] islandId { get; set; }

		public string[] exitId { get; set; }

		public string[] obstacleId { get; set; }

		public string[] decorationId { get; set; }

		public string skuId { get; set; }

		/// <summary>
		/// A SLOT reward unlocks its slots when true, and locks and empties them when false.
		/// </summary>
		public bool activate { get; set; }

		/// <summary>
		/// How many modules an AUTOBUILD model starts with broken.
		/// </summary>
		public int autoBrokenModules { get; set; }

		public bool autoBuild
		{
			get { return type == RewardEnum.REWARDTYPE.AUTOBUILD; }
		}

		/// <summary>
		/// Where reward bricks appear: at a slot, an obstacle or a celebration decoration. Null
		/// when not set.
		/// </summary>
		public string rewardTargetBuildSlot { get; set; }

		public string rewardTargetObstacle { get; set; }

		public string rewardTargetCelebration { get; set; }

		// Create a state to be serialized or restore a previous state
		//---------------------------------------------------------------
		public RewardState GetState()
		{
			return new RewardState() {
				hasBeenAwarded = hasBeenAwarded,
				brickAmount = brickAmount,
				modelId = modelId.ToArray(),
				rewardTargetBuildSlot = rewardTargetBuildSlot,
				rewardTargetObstacle = rewardTargetObstacle,
				skuId = skuId,
				type = type
			};
		}

		/// <summary>
		/// The state's type becomes explicit. Fields the state does not keep (slots, decorations,
		/// celebration target, ...) keep their values.
		/// </summary>
		public void SetState(RewardState state)
		{
			hasBeenAwarded = state.hasBeenAwarded;
			brickAmount = state.brickAmount;
			modelId = state.modelId != null ? state.modelId : new string[0];
			rewardTargetBuildSlot = state.rewardTargetBuildSlot;
			rewardTargetObstacle = state.rewardTargetObstacle;
			skuId = state.skuId != null ? state.skuId : string.Empty;
			type = state.type;
		}
	}
}

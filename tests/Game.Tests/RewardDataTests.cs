/*
 * Checks that RewardData takes its type from whichever fields an initializer sets, and that when
 * built from an XML element a type attribute overrides what model-id and slot-id would otherwise
 * give.
 */
using System.Xml.Linq;
using Xunit;
using model.vo.island;

namespace Game.Tests
{
	public class RewardDataTests
	{
		[Fact]
		public void TypeFollowsTheFieldsThatAreSetUnlessTheXmlNamesIt()
		{
			Assert.Equal(RewardEnum.REWARDTYPE.BRICKS, new RewardData { brickAmount = 10 }.type);
			Assert.Equal(RewardEnum.REWARDTYPE.SKU, new RewardData { skuId = "31012" }.type);
			Assert.Equal(RewardEnum.REWARDTYPE.BLUEPRINT, new RewardData { modelId = new[] { "Biplane" } }.type);
			Assert.Equal(RewardEnum.REWARDTYPE.AUTOBUILD, new RewardData(XElement.Parse("<reward model-id='Biplane' slot-id='s1'/>")).type);
			Assert.Equal(RewardEnum.REWARDTYPE.SLOT, new RewardData(XElement.Parse("<reward type='SLOT' model-id='Biplane' slot-id='s1'/>")).type);
			// A reward built only from fields names no build slot, so its target slot stays null.
			Assert.Null(new RewardData { brickAmount = 10 }.rewardTargetBuildSlot);
		}
	}
}

/*
 * Describes one island goal, read from XML or restored from a GoalState, with one target field per
 * kind of goal. The XML constructor works out the goal type from which fields are filled, while
 * the parameterless constructor leaves type at its default, BUILD. SetState copies the saved type
 * directly rather than working it out again.
 */
using System.Xml.Linq;
using model.vo.state;

namespace model.vo.island
{
	public class GoalData 
	{
		public GoalData() 
		{
			slotId 				  = string.Empty;
			celebrationId 		  = string.Empty;
			modelRequired  		  = string.Empty;
			obstacleId	   		  = string.Empty;
			microbuildRequired 	  = string.Empty;
			microbuildsRequiredAmount = 0;
			rebuild				  = string.Empty;
			rebuildSKU			  = string.Empty;
		}
		
		public GoalData(XElement data) {
			slotId 				  = data.AttributeValueOrDefault("slot-id", string.Empty);
			celebrationId 		  = data.AttributeValueOrDefault("celebration-id", string.Empty);
			modelRequired  		  = data.AttributeValueOrDefault("model-required", string.Empty);
			obstacleId	   		  = data.AttributeValueOrDefault("obstacle-id", string.Empty);
			microbuildRequired 	  = data.AttributeValueOrDefault("micros-required", string.Empty);
			// An absent amount counts as 1; a non-numeric value makes int.Parse throw.
			microbuildsRequiredAmount = int.Parse(data.AttributeValueOrDefault("micros-amount", "1"));
			repairedRequired 	  = data.AttributeValueAsBoolean("repair-required");
			rebuild				  = data.AttributeValueOrDefault("rebuild", string.Empty);
			rebuildSKU			  = data.AttributeValueOrDefault("rebuild-sku", string.Empty);
			SetType();
		}

		public string slotId
		{
			get;
			set;
		}
		
		public string celebrationId
		{
			get;
			set;			
		}

		public string modelRequired
		{
			get;
			set;			
		}

		public string microbuildRequired
		{
			get;
			set;
		}

		public int microbuildsRequiredAmount 
		{
			get;
			set;
		}

		public string obstacleId
		{
			get;
			set;			
		}
		
		public bool repairedRequired
		{
			get;
			set;
		}

		public GoalEnum.GOALTYPE type
		{
			get;
			set;
			
		}
		
		public string rebuild
		{
			get;
			set;			
		}
		
		public string rebuildSKU
		{
			get;
			set;			
		}

		/// <summary>
		/// Later checks overwrite earlier ones, so priority rises down the list: CELEBRATION beats
		/// REBUILD_SKU, then REBUILD, BUILD, MICROBUILDS, CLEAR and REPAIR. For example, a goal
		/// with both model-required and obstacle-id becomes BUILD. If no field is filled, type
		/// stays at its default, BUILD.
		/// </summary>
		private void SetType() {

			if (repairedRequired) type = GoalEnum.GOALTYPE.REPAIR;

			if (obstacleId != string.Empty) type = GoalEnum.GOALTYPE.CLEAR;

			if (microbuildRequired.Length > 0) type = GoalEnum.GOALTYPE.MICROBUILDS;
			
			if (modelRequired != string.Empty) type = GoalEnum.GOALTYPE.BUILD;

			if (rebuild != string.Empty) type = GoalEnum.GOALTYPE.REBUILD;

			if (rebuildSKU != string.Empty) type = GoalEnum.GOALTYPE.REBUILD_SKU;
			
			if (celebrationId != string.Empty) type = GoalEnum.GOALTYPE.CELEBRATION;
		}

		public GoalState GetState() {
			return new GoalState() {
				type = type,
				slotId = slotId,
				celebrationId = celebrationId,
				modelRequired = modelRequired,
				microbuildRequired = microbuildRequired,
				obstacleId = obstacleId,
				rebuild = rebuild,
				rebuildSKU = rebuildSKU
			};
		}

		public void SetState(GoalState state) {
			// The saved type is restored as is, so it can differ from what SetType would derive
			// from the restored fields.
			type 				= state.type;
			slotId 				= state.slotId;
			celebrationId 		= state.celebrationId;
			modelRequired 		= state.modelRequired;
			microbuildRequired 	= state.microbuildRequired;
			obstacleId			= state.obstacleId;
			rebuild				= state.rebuild;
			rebuildSKU			= state.rebuildSKU;
		}
	}
}

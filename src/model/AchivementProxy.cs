using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using model.vo;
using model.vo.legomodel;
using PureMVC.Patterns;

namespace model
{
	/// <summary>
	/// Counts what the player has built and the bricks collected, and sends "achivement" with an
	/// AchivementVO each time a count reaches a milestone or every main model of a set (SKU) has
	/// been built. The counts are saved in the "achivements" element of the game save.
	/// </summary>
	public class AchivementProxy : Proxy
	{
		public new const string NAME = "AchivementProxy";

		private static readonly int[] BUILD_MILESTONES = { 5, 10, 25, 50, 100 };
		private static readonly int[] BRICK_MILESTONES = { 100, 500, 1000, 5000, 10000 };

		// One counter per thing counted: the bricks, each model id and each model category.
		private List<AchivementVO> counters = new List<AchivementVO>();

		public AchivementProxy() : base(NAME)
		{
		}

		public void AddBricksCollected(int amount)
		{
			if (amount > 0)
			{
				Count(GetCounter(AchivementEnum.ACHIVEMENT_CATEGORY.BRICKS_COLLECTED, string.Empty, ModelEnum.CATEGORY.NONE), amount, BRICK_MILESTONES);
			}
		}

		/// <summary>
		/// Call once for each finished build (a repair counts too).
		/// </summary>
		public void AddModelBuild(ModelGameData model)
		{
			AchivementVO modelCounter = GetCounter(AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD, model.id, ModelEnum.CATEGORY.NONE);
			Count(modelCounter, 1, BUILD_MILESTONES);

			if (model.category != ModelEnum.CATEGORY.NONE)
			{
				Count(GetCounter(AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_CATEGORY_BUILD, string.Empty, model.category), 1, BUILD_MILESTONES);
			}

			// A set counts as built when the first build of its last unbuilt main model (not a
			// micro build) happens.
			if (modelCounter.count == 1 && model.sku != string.Empty && model.category != ModelEnum.CATEGORY.MICROBUILD)
			{
				List<ModelGameData> setModels = Facade.RetrieveProxy<LegoModelProxy>().GetModelGameData()
					.Where(m => m.sku == model.sku && m.category != ModelEnum.CATEGORY.MICROBUILD).ToList();
				if (setModels.Count > 1 && setModels.All(m => HasBuilt(m.id)))
				{
					AchivementVO achivement = new AchivementVO(AchivementEnum.ACHIVEMENT_CATEGORY.MODEL_SKU_BUILD);
					achivement.id = model.sku;
					achivement.count = setModels.Count;
					SendNotification("achivement", achivement);
				}
			}
		}

		/// <summary>
		/// Forgets all progress, e.g. when another user takes over.
		/// </summary>
		public void Reset()
		{
			counters.Clear();
		}

		// Create a state to be serialized or restore a previous state
		//---------------------------------------------------------------
		public XElement GetState()
		{
			XElement state = new XElement("achivements");
			foreach (AchivementVO counter in counters)
			{
				state.Add(new XElement("achivement",
					new XAttribute("category", counter.category.ToString()),
					new XAttribute("id", counter.id),
					new XAttribute("model-category", counter.modelCategory.ToString()),
					new XAttribute("count", counter.count)));
			}
			return state;
		}

		/// <summary>
		/// Replaces all progress; null (a save from before achievements) leaves none.
		/// </summary>
		public void SetState(XElement state)
		{
			Reset();
			if (state == null)
			{
				return;
			}
			foreach (XElement element in state.Elements("achivement"))
			{
				AchivementVO counter = new AchivementVO(AchivementEnum.ParseAchivementCategory(element.AttributeValueOrDefault("category")));
				counter.id = element.AttributeValueOrDefault("id");
				counter.modelCategory = ModelEnum.ParseCategory(element.AttributeValueOrDefault("model-category", "NONE"));
				counter.count = int.Parse(element.AttributeValueOrDefault("count", "0"));
				counters.Add(counter);
			}
		}

		private bool HasBuilt(string modelId)
		{
			return counters.Any(c => c.category == AchivementEnum.ACHIVEMENT_CATEGORY.NUM_MODEL_BUILD && c.id == modelId && c.count > 0);
		}

		private AchivementVO GetCounter(AchivementEnum.ACHIVEMENT_CATEGORY category, string id, ModelEnum.CATEGORY modelCategory)
		{
			AchivementVO counter = counters.FirstOrDefault(c => c.category == category && c.id == id && c.modelCategory == modelCategory);
			if (counter == null)
			{
				counter = new AchivementVO(category);
				counter.id = id;
				counter.modelCategory = modelCategory;
				counters.Add(counter);
			}
			return counter;
		}

		/// <summary>
		/// Adds to the counter and sends one achievement for each milestone passed.
		/// </summary>
		private void Count(AchivementVO counter, int amount, int[] milestones)
		{
			int before = counter.count;
			counter.count += amount;
			foreach (int milestone in milestones)
			{
				if (before < milestone && counter.count >= milestone)
				{
					AchivementVO achivement = new AchivementVO(counter.category);
					achivement.id = counter.id;
					achivement.modelCategory = counter.modelCategory;
					achivement.count = milestone;
					SendNotification("achivement", achivement);
				}
			}
		}
	}
}

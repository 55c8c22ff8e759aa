using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using model.vo.island;
using model.vo.legomodel;
using view.components.island;

namespace view.components.gui
{
	/// <summary>
	/// Panel of the selected slot that has a model on it. Its buttons build another model on the
	/// slot (after a confirm window), repair the model, send a vehicle off or collect the slot's
	/// bricks, each shown only when it applies. A bubble asks for the micro build the slot's
	/// mission is waiting for.
	/// </summary>
	public class ModelInfoPanel : MonoBehaviour
	{
		public event MainGuiMediator.BuildSlotEvent OnClear;
		public event MainGuiMediator.BuildSlotEvent OnStartMove;
		public event MainGuiMediator.BuildSlotEvent OnRepair;
		public event MainGuiMediator.GuiEventId OnCollectYield;
		public event MainGuiMediator.GuiEventBool OnShowClearWindow;
		public event MainGuiMediator.BuildSlotBuildEvent OnNeedBubble;

		[SerializeField]
		private BuildButton clearButton;
		[SerializeField]
		private BuildButton repairButton;
		[SerializeField]
		private BuildButton moveButton;
		[SerializeField]
		private BuildButton collectButton;
		// Asks whether the model on the slot may be replaced.
		[SerializeField]
		private GameObject clearWindow;
		[SerializeField]
		private BuildButton clearAcceptButton;
		[SerializeField]
		private BuildButton clearCancelButton;
		[SerializeField]
		private BuildButton needBubble;

		private Dictionary<string, LegoModelVO> modelVOs = new Dictionary<string, LegoModelVO>();
		private List<MissionData> missions = new List<MissionData>();
		private MicrobuildData currentMicroBuildData;
		private string neededMicroBuildId;
		private bool showsModel;

		public BuildslotData currentBuildslotData { get; set; }

		public BuildSlot currentBuildslot { get; set; }

		public void Awake()
		{
			clearButton.OnRelease += HandleOnClearPress;
			repairButton.OnRelease += HandleOnRepairPress;
			moveButton.OnRelease += HandleOnMovePress;
			collectButton.OnRelease += HandleOnCollectPress;
			clearAcceptButton.OnRelease += HandleOnClearAccept;
			clearCancelButton.OnRelease += HandleOnClearCancel;
			needBubble.OnRelease += HandleOnNeedBubblePress;
			clearWindow.SetActive(false);
		}

		void Update()
		{
			// The yield timer runs out while the panel is open.
			if (showsModel)
			{
				collectButton.gameObject.SetActive(currentBuildslotData.hasReward);
			}
		}

		public void SetModelVOs(Dictionary<string, LegoModelVO> modelVOs)
		{
			this.modelVOs = modelVOs;
		}

		public void UpdateMissions(List<MissionData> missions)
		{
			this.missions = missions;
			UpdateNeedBubble();
		}

		public void UpdateCurrentMicroBuildData(MicrobuildData microBuildData)
		{
			currentMicroBuildData = microBuildData;
			UpdateNeedBubble();
		}

		/// <summary>
		/// Shows the buttons that apply to the slot's model. Opened from a mission bubble
		/// (attentionBubbleClicked), the button that mission asks for is flashed.
		/// </summary>
		public void UpdateButtons(bool isBuildOn, bool attentionBubbleClicked)
		{
			BuildslotData slot = currentBuildslotData;
			showsModel = isBuildOn && slot != null && currentBuildslot != null && currentBuildslot.HasModel();

			clearButton.gameObject.SetActive(showsModel);
			// The model builder repairs by modules, so the model's build data must be loaded.
			repairButton.gameObject.SetActive(showsModel && slot.isBroken && HasBuildData(slot.modelGameData.id));
			moveButton.gameObject.SetActive(showsModel && !slot.isBroken && slot.modelGameData.canMove && !slot.isMoving);
			collectButton.gameObject.SetActive(showsModel && slot.hasReward);
			clearWindow.SetActive(false);
			UpdateNeedBubble();

			if (showsModel && attentionBubbleClicked)
			{
				BuildButton asked = GetMissionButton();
				if (asked != null && asked.gameObject.activeSelf)
				{
					iTween.Stop(asked.gameObject);
					asked.gameObject.transform.localScale = Vector3.one;
					iTween.PunchScale(asked.gameObject, iTween.Hash("amount", new Vector3(1.5f, 1.5f, 1f), "time", 1f));
				}
			}
		}

		private bool HasBuildData(string modelId)
		{
			LegoModelVO vo;
			return modelVOs.TryGetValue(modelId, out vo) && vo.modelBuildData != null;
		}

		/// <summary>
		/// The open missions with a goal on the current slot.
		/// </summary>
		private IEnumerable<GoalData> GetSlotGoals()
		{
			if (currentBuildslotData == null)
			{
				return new GoalData[0];
			}
			return missions.Where(m => m.isActive && !m.isCompleted)
				.SelectMany(m => m.goals)
				.Where(g => g.slotId == currentBuildslotData.id);
		}

		private BuildButton GetMissionButton()
		{
			foreach (GoalData goal in GetSlotGoals())
			{
				switch (goal.type)
				{
					case GoalEnum.GOALTYPE.REPAIR:
						return repairButton;
					case GoalEnum.GOALTYPE.REBUILD:
					case GoalEnum.GOALTYPE.REBUILD_SKU:
						return clearButton;
					case GoalEnum.GOALTYPE.MICROBUILDS:
						return needBubble;
				}
			}
			return null;
		}

		/// <summary>
		/// The bubble shows while a mission on the slot waits for a micro build that is not the
		/// one being placed right now.
		/// </summary>
		private void UpdateNeedBubble()
		{
			GoalData goal = GetSlotGoals().FirstOrDefault(g => g.type == GoalEnum.GOALTYPE.MICROBUILDS);
			bool placing = goal != null && currentMicroBuildData != null && currentMicroBuildData.modelGameData.id == goal.microbuildRequired;
			neededMicroBuildId = goal != null && !placing ? goal.microbuildRequired : null;
			needBubble.gameObject.SetActive(neededMicroBuildId != null);
		}

		private void HandleOnClearPress(string id)
		{
			clearWindow.SetActive(true);
			if (OnShowClearWindow != null) OnShowClearWindow(true);
		}

		private void HandleOnClearAccept(string id)
		{
			clearWindow.SetActive(false);
			if (OnShowClearWindow != null) OnShowClearWindow(false);
			if (OnClear != null) OnClear(currentBuildslotData);
		}

		private void HandleOnClearCancel(string id)
		{
			clearWindow.SetActive(false);
			if (OnShowClearWindow != null) OnShowClearWindow(false);
		}

		private void HandleOnRepairPress(string id)
		{
			if (OnRepair != null) OnRepair(currentBuildslotData);
		}

		private void HandleOnMovePress(string id)
		{
			moveButton.gameObject.SetActive(false);
			if (OnStartMove != null) OnStartMove(currentBuildslotData);
		}

		private void HandleOnCollectPress(string id)
		{
			collectButton.gameObject.SetActive(false);
			if (OnCollectYield != null) OnCollectYield(currentBuildslotData.id);
		}

		private void HandleOnNeedBubblePress(string id)
		{
			if (neededMicroBuildId != null && OnNeedBubble != null)
			{
				OnNeedBubble(currentBuildslotData.id, neededMicroBuildId);
			}
		}
	}
}

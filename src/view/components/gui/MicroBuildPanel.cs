/*
 * Manages bubbles above build slots while a microbuild is being placed. While microBuildData is
 * set, Update checks every built-on slot. It looks at the first mission listed for that slot, and
 * that mission must be active and not yet completed. Its first goal must be a MICROBUILDS goal for
 * the current microbuild's model id. The slot then gets a happy bubble if the microbuild is
 * connected to it, or an attention bubble if not, and the bubble follows the slot and hides while
 * the slot's creature is smashing. UpdateBuildSlots must be called before microbuild data is set,
 * because Update reads the slot arrays. The accept, delete, switch and bubble buttons raise the
 * panel's events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using view.components.island;
using model.vo.island;

namespace view.components.gui
{
	public class MicroBuildPanel : MonoBehaviour
	{
		public event MainGuiMediator.GuiEvent OnShowMicroBuild;
		public event MicroBuildGuiEvent OnAcceptMicroBuild;
		public event MicroBuildGuiEvent OnDeleteMicroBuild;
		public event MainGuiMediator.GuiEventId OnAttention;

		public delegate void MicroBuildGuiEvent(MicrobuildData data);

		[SerializeField]
		private GameObject happyBubbleOriginal;
		[SerializeField]
		private GameObject attentionBubbleOriginal;

		[SerializeField] private BuildButton acceptButton;
		[SerializeField] private BuildButton deleteButton;
		[SerializeField] private BuildButton switchButton;

		private MicrobuildData microBuildData;
		private List<MissionData> missions;
		private Dictionary<string, List<MissionData>> slotMissions = new Dictionary<string, List<MissionData>>();
		
		private BuildSlot[] buildslots;
		private model.vo.island.BuildslotData[] buildslotsData;
		
		private Dictionary<string, Bubble> bubbles = new Dictionary<string, Bubble>();

		public virtual void Awake()
		{
			var localButtons = this.transform.GetComponentsInChildren<BuildButton>();

			this.switchButton.OnRelease += new BuildButton.ButtonEvent(this.OnSwitchButton);

			// Accept and delete stay hidden until UpdateMicroBuildData receives non-null data.
			this.acceptButton.gameObject.SetActive(false);
			this.acceptButton.OnRelease += new BuildButton.ButtonEvent(this.OnAcceptPress);

			this.deleteButton.gameObject.SetActive(false);
			this.deleteButton.OnRelease += new BuildButton.ButtonEvent(this.OnDeletePress);
		}

		private void OnEnable()
		{
			// The switch button is shown only while this panel is enabled.
			this.switchButton.gameObject.SetActive(true);
		}

		private void OnDisable()
		{
			this.switchButton.gameObject.SetActive(false);
		}

		public void Update()
		{
			if (this.microBuildData == null) return;
			

			int len = this.buildslots.Length;

			for (int i = 0; i < len; i++)
			{
				BuildSlot slot = this.buildslots[i];
				// Throws through First() if the slot has no data entry with its id.
				model.vo.island.BuildslotData data = this.GetBuildSlotData(slot.id);

				if (data.isBuildOn)
				{
					if (this.slotMissions.ContainsKey(slot.id))
					{
						// Only the first mission in the slot's list is checked. Non-dynamic
						// missions are inserted at the front, so they take precedence.
						model.vo.island.MissionData m = this.slotMissions[slot.id][0];

						if (m.isActive && !m.isCompleted)
						{
							model.vo.island.GoalData goal = m.goals[0];

							if (goal.type == GoalEnum.GOALTYPE.MICROBUILDS)
							{
								if (this.microBuildData.modelGameData.id == goal.microbuildRequired)
								{
									if (this.microBuildData.connectedBuildSlotIds.Contains(slot.id))
									{
										// A bubble is replaced only when there is none or it is
										// the other kind. The check matches on the name set in
										// CreateHappyBubble or CreateAttentionBubble, which still
										// holds after the slot id suffix is appended.
										if (this.bubbles.ContainsKey(slot.id) == false || this.bubbles[slot.id].name.Contains("AttentionBubble"))
										{
											this.ClearBubble(slot.id);

											GameObject go = this.CreateHappyBubble();
											go.name += "_" + slot.id;

											BuildButton bb = go.GetComponent<BuildButton>();
											bb.id = data.id;
											// Both bubble kinds send releases to
											// HandleAttentionBubble, with the button id set to the
											// slot data's id.
											bb.OnRelease += HandleAttentionBubble;

											Bubble bubble = go.AddComponent<Bubble>();

											this.bubbles.Add(slot.id, bubble);
										}
									}
									else
									{
										if (this.bubbles.ContainsKey(slot.id) == false || this.bubbles[slot.id].name.Contains("HappyBubble"))
										{
											this.ClearBubble(slot.id);

											GameObject go = this.CreateAttentionBubble();
											go.name += "_" + slot.id;

											BuildButton bb = go.GetComponent<BuildButton>();
											bb.id = data.id;
											bb.OnRelease += HandleAttentionBubble;

											Bubble bubble = go.AddComponent<Bubble>();

											this.bubbles.Add(slot.id, bubble);
										}
									}
								}

								if (this.bubbles.ContainsKey(slot.id))
								{
									// The bubble is repositioned every frame so it tracks the
									// slot.
									this.bubbles[slot.id].PositionBubble(slot.GetInfoBubblePosition());
									
									var creature = slot.model.GetComponentInChildren<Creature>();

									bool isSmashing = creature != null && creature.State == Creature.CreatureState.SMASHING;

									// The bubble is hidden while the creature is smashing, or
									// while an entry keyed "ac_" plus the slot id exists.
									bool shouldBeActive = !isSmashing && !this.bubbles.ContainsKey("ac_" + slot.id);

									// SetActive is called only when the state actually changes.
									if (shouldBeActive != this.bubbles[slot.id].gameObject.activeSelf)
									{
										this.bubbles[slot.id].gameObject.SetActive(shouldBeActive);
									}

								}
							}
						}
					}
				}
			}
		}

		public void UpdateMissions(List<MissionData> missions)
		{
			// The stored list keeps only active missions. The loop below goes over the full
			// argument list and skips only completed missions.
			this.missions = missions.Where(m => m.isActive).ToList();

			this.slotMissions = new Dictionary<string, List<model.vo.island.MissionData>>();

			int len = missions.Count;
			for (int i = 0; i < len; i++)
			{
				MissionData m = missions[i];

				if (m.isCompleted) continue;

				bool hasSlotAsGoal = false;
				string slotId = "";

				// The first goal with a non-empty slotId decides which slot the mission belongs
				// to.
				foreach (GoalData goal in m.goals)
				{
					if(goal.slotId != string.Empty)
					{
						hasSlotAsGoal = true;
						slotId = goal.slotId;
						break;
					}
				}

				if (hasSlotAsGoal)
				{
					if (slotMissions.ContainsKey(slotId) == false) slotMissions.Add(slotId, new List<MissionData>());

					// Dynamic missions are appended and others inserted at the front. For dynamic
					// A, then static B, then static C on one slot, the list becomes C, B, A.
					if (m.isDynamic)
					{
						slotMissions[slotId].Add(m);
					}
					else
					{
						slotMissions[slotId].Insert(0, m);
					}
				}
			}
		}

		public Vector3 GetMicroBuildButtonPosition()
		{
			return switchButton.transform.localPosition;
		}

		public void UpdateBuildSlots(BuildSlot[] buildslots, model.vo.island.BuildslotData[] buildslotsData)
		{
			this.buildslots = buildslots;
			this.buildslotsData = buildslotsData;
		}

		public BuildSlot GetBuildSlot(string id)
		{
			var slot = buildslots.Where(b => b.id == id);
			// The slot ids and counts are logged before First() throws on an unknown id.
			if(slot.Count() == 0) Debug.LogWarning("No slot with id: '" + id + "' (" + id.Length + ") in " + string.Join(",", buildslots.Select(b => b.id).ToArray()) + " (" + buildslots.Length + ")");
			return slot.First();
		}

		public model.vo.island.BuildslotData GetBuildSlotData(string id)
		{
			var slot = buildslotsData.Where(b => b.id == id);
			if(slot.Count() == 0) Debug.LogWarning("No slot data with id: '" + id + "' (" + id.Length + ") in " + string.Join(",", buildslotsData.Select(b => b.id).ToArray()) + " (" + buildslotsData.Length + ")");
			return slot.First();
		}

		public void UpdateMicroBuildData(MicrobuildData microBuildData)
		{
			this.microBuildData = microBuildData;
			// Null data hides the accept and delete buttons.
			this.SetButtonsActive(microBuildData != null);
		}

		public MicrobuildData GetMicroBuildData()
		{
			return this.microBuildData;
		}

		public void SetButtonsActive(bool status)
		{
			this.acceptButton.gameObject.SetActive(status);
			this.deleteButton.gameObject.SetActive(status);
		}

		private void OnSwitchButton(string id)
		{
			if (OnShowMicroBuild != null) OnShowMicroBuild();
		}

		private void OnAcceptPress(string id)
		{
			if (OnAcceptMicroBuild != null) OnAcceptMicroBuild(this.microBuildData);
		}

		private void OnDeletePress(string id)
		{
			if (OnDeleteMicroBuild != null) OnDeleteMicroBuild(this.microBuildData);
		}

		private void HandleAttentionBubble(string id)
		{
			if (OnAttention != null) OnAttention(id);
		}

		private void OnGUI()
		{
			// Pressing F flashes the switch button.
			if (Input.GetKeyDown(KeyCode.F))
			{
				this.FlashButton();
			}
		}
		
		public void FlashButton()
		{
			// Punches the switch button's scale by 1.5 on x and y over one second.
			iTween.PunchScale(this.switchButton.gameObject, iTween.Hash("amount", new Vector3(1.5f, 1.5f, 1f), "time", 1f));
		}

		/// <summary>
		/// Destroys every bubble and starts a new, empty dictionary.
		/// </summary>
		public void Clear()
		{
			foreach (KeyValuePair<string, Bubble> b in bubbles)
			{
				if (b.Value.gameObject != null)
				{
					GameObject.Destroy(b.Value.gameObject);
				}
			}

			this.bubbles = new Dictionary<string, Bubble>();
		}

		private void ClearBubble(string id)
		{
			if (this.bubbles.ContainsKey(id) && this.bubbles[id].gameObject != null)
			{
				GameObject.Destroy(this.bubbles[id].gameObject);
			}

			// Removing a key that is not present does nothing.
			this.bubbles.Remove(id);
		}

		private GameObject CreateHappyBubble()
		{
			GameObject g = this.MakeCopy(this.happyBubbleOriginal);
			g.name = "HappyBubble";
			return g;
		}

		private GameObject CreateAttentionBubble()
		{
			GameObject g = this.MakeCopy(this.attentionBubbleOriginal);
			g.name = "AttentionBubble";
			return g;
		}

		private GameObject MakeCopy(GameObject original)
		{
			// The template is activated just long enough to clone it, so the copy starts active.
			// The template is then hidden again. NGUITools.AddChild parents the copy under this
			// panel.
			original.SetActive(true);
			GameObject g = NGUITools.AddChild(this.gameObject, original);
			g.SetActive(true);
			original.SetActive(false);
			return g;
		}
	}
}

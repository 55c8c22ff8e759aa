using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using model;

namespace view.components.gui.users
{
	/// <summary>
	/// Title-screen panel of the save slots: one item per slot with its brick image in the slot's
	/// colour, a choose button and a delete button. It raises OnChoose and OnDelete; the mediator
	/// does the rest.
	/// </summary>
	public class UsersPanel : MonoBehaviour
	{
		public delegate void SlotEvent(SavegameSlot slot);

		public event SlotEvent OnChoose;
		public event SlotEvent OnDelete;

		// The title screen's users button.
		[SerializeField]
		private Button _openButton;
		[SerializeField]
		private UIButton _closeButton;
		// Shown and hidden instead of the panel itself, which must stay active to be found.
		[SerializeField]
		private GameObject _content;
		[SerializeField]
		private UIGrid _grid;
		// One slot item: a UISprite for the brick, then a choose UIButton and a delete UIButton.
		[SerializeField]
		private GameObject _slotTemplate;

		private List<GameObject> items = new List<GameObject>();

		void Awake()
		{
			_openButton.onClick.AddListener(Show);
			EventDelegate.Set(_closeButton.onClick, Hide);
			Hide();
		}

		public void Show()
		{
			_content.SetActive(true);
		}

		public void Hide()
		{
			_content.SetActive(false);
		}

		public bool IsShown()
		{
			return _content.activeSelf;
		}

		public void SetSlots(List<SavegameSlot> slots, SavegameSlot currentSlot)
		{
			foreach (GameObject item in items)
			{
				Destroy(item);
			}
			items.Clear();

			foreach (SavegameSlot slot in slots)
			{
				GameObject item = NGUITools.AddChild(_grid.gameObject, _slotTemplate);
				item.name = "slot_" + slot.Id;
				items.Add(item);

				UISprite brick = item.GetComponentInChildren<UISprite>(true);
				if (brick != null)
				{
					brick.spriteName = slot.BrickImage;
					brick.color = slot.Color;
				}

				UIButton[] buttons = item.GetComponentsInChildren<UIButton>(true);
				if (buttons.Length > 0)
				{
					// The current slot is shown greyed out and cannot be chosen again.
					buttons[0].isEnabled = slot != currentSlot;
					EventDelegate.Set(buttons[0].onClick, () => { if (OnChoose != null) OnChoose(slot); });
				}
				if (buttons.Length > 1)
				{
					// A slot without a saved game has nothing to delete.
					buttons[1].gameObject.SetActive(slot.State != SavegameSlot.SavegameState.Add);
					EventDelegate.Set(buttons[1].onClick, () => { if (OnDelete != null) OnDelete(slot); });
				}
			}
			_grid.repositionNow = true;
		}
	}
}

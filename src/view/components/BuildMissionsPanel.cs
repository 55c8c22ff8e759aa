/*
 * A picker panel that fills its first buttons by index with the models of one SKU and staggers
 * their entry by 0.2 s each. Only allowed models get the selection handler, and in a rebuild the
 * model already built does not get it either. A selection goes through only when the user's bricks
 * cover the price. The panel then hides and raises OnBuildMissionSKUSelected with the model and
 * the slot remembered from Show. A backdrop click hides the panel and raises
 * OnBuildMissionAborted. SetUserEconomy must run before Show, because the affordability flag is
 * computed from _userBricks during Show.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using model.vo.legomodel;

namespace view.components
{
    public class BuildMissionsPanel : MonoBehaviour
    {
        #pragma warning disable 0649

        [SerializeField] private List<BuildMissionModelItemButton> _buttons;
        [SerializeField] private UIWidget _panelGraphics;
        [SerializeField] private UIEventTrigger _backdrop;

        #pragma warning restore 0649

        public event System.EventHandler<BuildMissionSKUSelectedEvent> OnBuildMissionSKUSelected;
        public event System.EventHandler<System.EventArgs> OnBuildMissionAborted;

        private string _selectedBuildSlot;
        private int _missionPrice;
        private int _userBricks;

        void Start()
        {
            UIEventListener.Get(_backdrop.gameObject).onClick += OnBackdropClicked;
        }

        private void OnBackdropClicked(GameObject go)
        {
            Hide();            
            if (OnBuildMissionAborted != null)
            {
                // Aborted listeners receive null event args.
                OnBuildMissionAborted(this, null);
            }
        }

        public void Show(List<ModelGameData> modelsInSKU, string slotId, List<ModelGameData> allowedModels, int price = 0)
        {
            _panelGraphics.gameObject.SetActive(true);
            _selectedBuildSlot = slotId;
            // Hiding all buttons first keeps the buttons beyond the model count hidden.
            _buttons.ForEach(b => b.gameObject.SetActive(false));
			var ids = allowedModels.Select (item => item.id).ToList ();
            // _buttons[i] throws if the SKU has more models than there are buttons.
            for (var i = 0; i < modelsInSKU.Count; i++)
            {
                var item = modelsInSKU[i];
                bool isAllowed = ids.Contains (item.id);
                var b = _buttons[i];
                b.gameObject.SetActive(true);			
                // Delays run 0, 0.2, 0.4 s and so on, and models that are not allowed are shown
                // dimmed.
                b.Show(item, i * 0.2f,!isAllowed);

			    // Removing first means repeated Show calls never subscribe a button twice;
			    // removing an absent handler does nothing.
			    b.OnBuildSelected -= BuildMissionsPanel_OnBuildSelected;
                if (isAllowed)
                {
				    b.OnBuildSelected += BuildMissionsPanel_OnBuildSelected;
                }
                
            }

            _missionPrice = price;
            SetMissionPrice();
        }

        public void ShowRebuild(List<ModelGameData> modelsInSKU, string slotId, List<ModelGameData> allowedModels, string existingItemId )
        {
            _panelGraphics.gameObject.SetActive(true);
            _selectedBuildSlot = slotId;

            _buttons.ForEach(b => b.gameObject.SetActive(false));
            var ids = allowedModels.Select(item => item.id).ToList();

            for (var i = 0; i < modelsInSKU.Count; i++)
            {
                var item = modelsInSKU[i];
                var b = _buttons[i];
                bool isAllowed = ids.Contains(item.id);
                b.gameObject.SetActive(true);
                // The already-built model is dimmed like one that is not allowed.
                b.Show(item, i * 0.2f, item.id == existingItemId || !isAllowed);

                b.OnBuildSelected -= BuildMissionsPanel_OnBuildSelected;
                if (item.id != existingItemId && isAllowed)
                {
                    b.OnBuildSelected += BuildMissionsPanel_OnBuildSelected;
                }
            }
            
            // Rebuilding costs nothing, so every button counts as affordable whenever the brick
            // count is not negative.
            _missionPrice = 0;
            SetMissionPrice();
        }

        public void SetUserEconomy(int bricks)
        {
            _userBricks = bricks;
        }

        private void SetMissionPrice()
        {
            // Example: with price 50 and 30 bricks, every button gets SetPrice(50, false) and
            // shows the unaffordable overlay.
            _buttons.ForEach(b => b.SetPrice(_missionPrice, _userBricks >= _missionPrice));
        }

        public int GetMissionPrice()
        {
            return _missionPrice;
        }
        
        private void BuildMissionsPanel_OnBuildSelected(object sender, BuildMissionSelectedEvent e)
        {
            // An unaffordable pick is ignored silently and the panel stays open.
            if (GetMissionPrice() > _userBricks)
            {
                return;
            }
                
            Hide();
            DispatchSKUSelected(e.ModelGameData, _selectedBuildSlot);
        }

        public void Hide()
        {
            _buttons.ForEach(b => b.Hide());
            _panelGraphics.gameObject.SetActive(false);
        }

		public bool IsOpen(){
			// Whether the panel is open is read from the graphics object's active state, which
			// Show and Hide toggle.
			return this._panelGraphics.gameObject.activeSelf;
		}

        private void DispatchSKUSelected(ModelGameData selectedItem, string slotId)
        {
            if (OnBuildMissionSKUSelected != null)
            {
                OnBuildMissionSKUSelected(this, new BuildMissionSKUSelectedEvent { ModelGameData = selectedItem, SlotId = slotId });
            }
        }
    }
}

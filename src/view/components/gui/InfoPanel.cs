/*
 * Island info overlay showing the brick count and a blueprint button. The button is visible only
 * when there are blueprints, and releasing it raises OnShowBluePrints.
 */
using UnityEngine;

namespace view.components.gui
{
    public class InfoPanel : MonoBehaviour
    {
        public event MainGuiMediator.GuiEvent OnShowBluePrints;

        [SerializeField]
        private UILabel brickAmount;
        [SerializeField]
        private BuildButton blueprintButton;

        public void Awake()
        {
            blueprintButton.OnRelease += HandleOnPress;
        }

        void Update()
        {
            //If in build the mode hide the dialog welcoming the player in island mode
            if (view.components.build.ModelBuilder.instance != null)
            {
                // Hides the panel in build mode once more than 12 seconds have passed since the
                // level loaded.
                if (Time.timeSinceLevelLoad > 12)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private void HandleOnPress(string id)
        {
            if (OnShowBluePrints != null) OnShowBluePrints();
        }

        public void SetBrickAmount(int amount)
        {
            brickAmount.text = amount.ToString();
        }

        public void SetBlueprintAmount(int amount)
        {
            blueprintButton.gameObject.SetActive(amount > 0);
        }

        public void FlashBlueprintButton()
        {
            // Stopping running tweens and resetting the scale first keeps repeated flashes from
            // stacking and leaving the button enlarged.
            iTween.Stop(blueprintButton.gameObject);
            blueprintButton.gameObject.transform.localScale = Vector3.one;
            iTween.PunchScale(blueprintButton.gameObject, iTween.Hash("amount", new Vector3(1.5f, 1.5f, 1f), "time", 1f));
        }
    }
}

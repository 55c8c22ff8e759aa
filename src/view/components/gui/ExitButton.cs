/*
 * A BuildButton that shows locked or unlocked art depending on bought. With show false, the whole
 * button is hidden.
 */
using UnityEngine;

namespace view.components.gui
{
	public class ExitButton : BuildButton
    {
        [SerializeField]
        private UIWidget exitLocked;
        [SerializeField]
        private UIWidget exitUnlocked;

        public void ShowBought(bool bought = true, bool show = true)
        {
            gameObject.SetActive(show);

            exitLocked.gameObject.SetActive(!bought);
            exitUnlocked.gameObject.SetActive(bought);
        }
    }
}

/*
 * Applies the serialized text color to the FPS label when the component starts.
 */
using UnityEngine;

namespace view.components.gui.debug
{
	public class FPSCounter : MonoBehaviour
    {
        [SerializeField]
        private UILabel fpsLabel;
        [SerializeField]
        private float updateInterval = 1;
        [SerializeField]
        private Color textColor = Color.white;

        private int FrameCounter = 0;
        private float FrameCounterTime = 0;

        void Start()
        {
            fpsLabel.color = textColor;
        }
    }
}

/*
 * Panel shown during build mode. Awake creates a texture widget inside currentModel, ShowModel
 * loads a model's large image into it, and the continue button's press raises
 * OnContinueFromBuildMode.
 */
using UnityEngine;

namespace view.components.gui
{
    public class BuildModePanel : MonoBehaviour
    {
        public event MainGuiMediator.GuiEvent OnContinueFromBuildMode;

        [SerializeField]
        private UIWidget continueButton;
        [SerializeField]
        private UIWidget currentModel;

        private UITexture currentModelImage;

        public void Awake()
        {
            // The depth argument int.MaxValue puts the image above the other widgets in the panel.
            currentModelImage = NGUITools.AddWidget<UITexture>(currentModel.gameObject, int.MaxValue);
            currentModelImage.material = new Material(Shader.Find("Unlit/Transparent Colored"));
            currentModelImage.width = 162;
            currentModelImage.height = 92;
            currentModelImage.transform.localPosition = new Vector3(0, 2, 0);
            currentModelImage.MakePixelPerfect();
            currentModelImage.transform.localScale = currentModelImage.transform.localScale * 1.5f;
        }

        public void ShowModel(string legomodelid)
        {
            // For id "abc" the path is "Models/abc/ImageLarge/abc". If no such resource exists,
            // the texture becomes null and nothing is drawn.
            currentModelImage.material.mainTexture = Resources.Load<Texture>("Models/" + legomodelid + "/ImageLarge/" + legomodelid) as Texture2D;
        }

        public void ShowContinueButton(bool value)
        {
            continueButton.gameObject.SetActive(value);
        }

        public void OnContinueButtonPress()
        {
            if (OnContinueFromBuildMode != null)
                OnContinueFromBuildMode();
        }
    }
}

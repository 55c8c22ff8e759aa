/*
 * A button for one model in the build-mission picker. Start hooks up the click and parks the
 * button 380 units below its resting position. Show loads the model's large image from Resources
 * onto a fresh material, dims it when disabled, and tweens the button up after a delay. Hide snaps
 * it back down and unloads the texture. A click raises OnBuildSelected with the model given to the
 * last Show call.
 */
using UnityEngine;
using System;
using view.components.sound;
using model.vo.legomodel;

namespace view.components
{
    public class BuildMissionSelectedEvent : System.EventArgs
    {
        public ModelGameData ModelGameData { get; set; }
    }

    public class BuildMissionModelItemButton : MonoBehaviour
    {
        #pragma warning disable 0649

        [SerializeField] private UITexture _modelImage;
        [SerializeField] private UIEventTrigger _button;
        [SerializeField] private UILabel _priceLabel;
        [SerializeField] private UISprite _unAffordableImage;

        #pragma warning restore 0649

        public event System.EventHandler<BuildMissionSelectedEvent> OnBuildSelected;

        ModelGameData _modelData;
        private Material _material;

        private Vector2 _inPos;
        private Vector2 _outPos;

        void Start()
        {
            UIEventListener.Get(_button.gameObject).onClick += OnSelected;
            _inPos = gameObject.transform.localPosition;
            // Example: resting at y 100, the button waits at y -280 until AnimateIn brings it up.
            _outPos = new Vector2(_inPos.x, _inPos.y - 380f);
            gameObject.transform.localPosition = _outPos;

        }

        private void OnSelected(GameObject go)
        {
            view.components.sound.SoundManager.instance.PlaySound(SoundNames.FX_CLICK);
         
            if (OnBuildSelected != null)
            {
                // _modelData is null if the button is clicked before any Show call.
                OnBuildSelected(this, new BuildMissionSelectedEvent {ModelGameData = _modelData});
            }
        }

        public void SetPrice(int price, bool isAffordable)
        {
            _priceLabel.text = price + "" ;
            _unAffordableImage.gameObject.SetActive(!isAffordable);
        }

        public void Show(ModelGameData item, float delay, bool markAsDisabled = false)
        {
            _modelImage.color = new Color(_modelImage.color.r, _modelImage.color.g, _modelImage.color.b, 1f);
            _modelData = item;
            var shader = Shader.Find("Unlit/Transparent Colored");
            // For id "abc" the path is Models/abc/ImageLarge/abc. The "as" cast gives null if the
            // loaded asset is not a Texture2D.
            var tex2d = Resources.Load<Texture>("Models/" + _modelData.id + "/ImageLarge/" + _modelData.id) as Texture2D;
            // A new material is created on every Show, so the texture assigned below belongs to
            // this button alone; the one made by the previous Show is destroyed.
            if (_material != null)
            {
                Destroy(_material);
            }
            _material = new Material(shader);
            _modelImage.material = _material;

            // Half alpha keeps the current RGB, while Color.white resets both the colour and the
            // alpha to full.
            if (markAsDisabled)
            {
                _modelImage.color = new Color(_modelImage.color.r, _modelImage.color.g, _modelImage.color.b, 0.5f);
            }
            else
            {
                _modelImage.color = Color.white;
            }
            
            _modelImage.material.mainTexture = tex2d;
            _modelImage.width = 272;
            _modelImage.height = 148;
            AnimateIn(delay);
        }

        public void Hide()
        {
            gameObject.transform.localPosition = _outPos;

            if (_modelImage.material != null)
            {
                // Frees the Resources texture; the material itself is kept until the next Show
                // destroys it.
                Resources.UnloadAsset(_modelImage.material.mainTexture);
            }
        }

        private void AnimateIn(float delay)
        {
            var sfxInstance = SoundManager.instance.PlaySoundDelayed(SoundNames.FX_BLUEPRINT_POPUP, delay);
            // Random.Range with int arguments excludes the maximum, so the pitch is 1 or 2.
            sfxInstance.pitch = UnityEngine.Random.Range(1, 3);
            // The tween and the popup sound share the same delay, so the sound starts as the
            // button rises.
            TweenPosition t = TweenPosition.Begin(this.gameObject, 0.3f, _inPos);
            t.from = _outPos;
            t.method = UITweener.Method.EaseOut;
            t.delay = delay;
        }
    }
}

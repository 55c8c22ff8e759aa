/*
 * Loading panel. A box slides in and out with a TweenPosition, and a progress bar eases toward a
 * target each frame. Update raises OnProgressRequest every active frame so listeners can push
 * values through SetProgress. DoFillAnim drives SetProgress up to 1 and then raises
 * OnFillAnimComplete. AnimOut raises OnAnimatedOut once the reverse slide has had time to finish.
 */
using UnityEngine;

namespace view.components.gui
{
	public class LoaderPanel : MonoBehaviour
	{
		[SerializeField]
		private UIWidget box;
		[SerializeField]
		private TweenPosition boxAnim;	
		[SerializeField]
		private UIWidget legoIDIcon;
		[SerializeField]
		private TweenScale legoIDIconAnim;		
		[SerializeField]	
		private UIProgressBar progressBar;

		[SerializeField]		
		private UIWidget loopLoader;

		private float targetProgress;

		public event MainGuiMediator.GuiEvent OnProgressRequest;
		public event MainGuiMediator.GuiEvent OnFillAnimComplete;
		public event MainGuiMediator.GuiEvent OnAnimatedOut;		

		public void Awake()
		{
		}

		public void ShowLegoID(bool value)
		{
			if (value)
			{
				// In Lego ID mode the bar's foreground and background are hidden and the looping
				// loader is shown in their place; false reverses the swap.
				this.legoIDIconAnim.PlayForward();
			}
			else
			{
				this.legoIDIconAnim.PlayReverse();
			}
			
			this.progressBar.foregroundWidget.gameObject.SetActive(!value);
			this.progressBar.backgroundWidget.gameObject.SetActive(!value);
			
			this.loopLoader.gameObject.SetActive(value);
		}
		
		public void AnimIn()
		{
			// If the box already sits at the tween's end position, it is left as is and the tween
			// is not replayed.
			if(box.gameObject.transform.localPosition == boxAnim.to)
			{
				return;
			}
			
			boxAnim.enabled = true;
			boxAnim.delay = 0f;
			boxAnim.PlayForward();
		}
		
		public void AnimOut()
		{
			StartCoroutine(DoAnimOut());
		}
		
		private System.Collections.IEnumerator DoAnimOut() {
			yield return new WaitForSeconds(0.2f);
			boxAnim.PlayReverse();
			// Waiting the tween duration makes OnAnimatedOut fire only after the box has slid out.
			yield return new WaitForSeconds(boxAnim.duration);
			if(OnAnimatedOut != null)
				OnAnimatedOut();
		}			

		private void Update()
		{
			if (this.gameObject.activeSelf)
			{
				if (OnProgressRequest != null)
					OnProgressRequest();
				// Each frame closes 20% of the gap. From 0.5 toward 1 the bar reads 0.6, then
				// 0.68, then 0.744, so the speed depends on frame rate.
				progressBar.value += (targetProgress - progressBar.value) * 0.2f;
			}
		}
		
		public void SetProgress(float value)
		{
			// A target of zero snaps the bar to empty instead of easing it down.
			if (value == 0f) progressBar.value = 0f;
			targetProgress = value;
		}
		
		public void DoFillAnim(float from)
		{
			// Over 0.1 s iTween calls SetProgress by name with values from 'from' to 1, then calls
			// FillAnimComplete by name. Renaming either method stops the callbacks.
			iTween.ValueTo(this.gameObject, iTween.Hash("from", from, "to", 1f, "time", 0.1f, "onupdate", "SetProgress", "onupdatetarget", this.gameObject, "oncomplete", "FillAnimComplete", "oncompletetarget", this.gameObject, "easetype", "easeInOutCirc"));
		}
		
		public void FillAnimComplete()
		{
			if (OnFillAnimComplete != null)
				OnFillAnimComplete();
		}
	}
}

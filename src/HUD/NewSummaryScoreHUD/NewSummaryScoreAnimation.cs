/*
 * Fades in a summary score display. Start collects every child widget and makes them transparent.
 * PlayAnimation waits the given delay, plays the tween sequence and raises me_onFinishAnimaiton
 * two seconds after the sequence starts.
 */
namespace Fenrivel.HUD.NewSummaryScoreHUD {
	using UnityEngine;
	using System.Collections;
	using System;

	public class NewSummaryScoreAnimation : MonoBehaviour {
		private const float ANIMATION_DURATION = 2.0f;

		[SerializeField] private TweenSequence _tweenSequence;
		public event Action me_onFinishAnimaiton;
		private UIWidget[] _uiWidgets;

		private void Start()
		{
			// The widgets are gathered once, so widgets added later are neither hidden nor
			// tracked.
			Component[] labels = this.GetComponentsInChildren(typeof(UIWidget));
			this._uiWidgets = new UIWidget[labels.Length];
			for(int i = 0; i < this._uiWidgets.Length; ++i)
			{
				this._uiWidgets[i] = labels[i] as UIWidget;
			}
			this.Hide();
		}

		private void Hide()
		{
			for(int i = 0; i < this._uiWidgets.Length; ++i)
			{
				this._uiWidgets[i].alpha = 0.0f;
			}
		}

		public void PlayAnimation(float delay)
		{
			this.StartCoroutine(this.DelayPlayAnimation(delay));
		}

		private IEnumerator DelayPlayAnimation(float delay)
		{
			yield return new WaitForSeconds(delay);
			this._tweenSequence.Play();
			// The finish event comes from a fixed two-second wait, not from any callback of the
			// sequence itself.
			yield return new WaitForSeconds(ANIMATION_DURATION);
			if(this.me_onFinishAnimaiton != null)
			{
				this.me_onFinishAnimaiton();
			}
		}
	}
}

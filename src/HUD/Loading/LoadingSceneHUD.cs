/*
 * A loading overlay that fades a panel in and out with TweenAlpha. While shown, it blocks UI input
 * by zeroing a UICamera's eventReceiverMask. Show caches that camera's mask before blocking it,
 * and the end of a fade-out restores it. The component's enabled flag doubles as the loading
 * state: each fade sets it and each finished tween clears it. Unless m_manualHide is set, Awake
 * can start fully visible and schedule a delayed fade-out.
 */
using System;
using UnityEngine;

namespace Fenrivel.HUD.Loading {
	public class LoadingSceneHUD : MonoBehaviour {
		private enum EFade {
			NONE, FADE_IN, FADE_OUT
		}

		public UIPanel m_loadingPanel;
		public Boolean m_showOnStart;
		public Boolean m_manualHide;

		public Boolean m_isLoading {
			get {
				return enabled;
			}
		}

		public Single m_startFadeOutDelay = 0.5f;
		public Single m_fadeDuration = 1f;
		public event Action me_onFinishFadeIn;
		public event Action me_onFinishFadeOut;
		private TweenAlpha _tweenAlpha;
		private UICamera _cachCamera;
		private LayerMask _cachEventMask;
		private UICamera _blockedCamera;

		private void Awake() {
			// A cached mask of zero means there is nothing to restore after fading out.
			_cachEventMask = 0;
			_cachCamera = NGUITools.FindCameraForLayer(gameObject.layer).GetComponent(typeof(UICamera)) as UICamera;
			_blockedCamera = _cachCamera;

			if (m_showOnStart) {
				m_loadingPanel.alpha = 1;
				_cachEventMask = _cachCamera.eventReceiverMask;
				_cachCamera.eventReceiverMask = 0;
			}
			// Without manual hide, an opaque panel fades out after m_startFadeOutDelay. A
			// transparent one is forced to alpha 0 and the component is disabled, so m_isLoading
			// reads false.
			if (!m_manualHide) {
				if (m_showOnStart || m_loadingPanel.alpha == 1) {
					Hide(m_startFadeOutDelay);
				}
				else {
					m_loadingPanel.alpha = 0;
					enabled = false;
				}
			}
		}

		public void Show() {
			Show(0f);
		}
		private void Show(Single delay) {
			enabled = true;
			_tweenAlpha = TweenAlpha.Begin(m_loadingPanel.gameObject, m_fadeDuration, 1);
			_tweenAlpha.delay = delay;
			_tweenAlpha.onFinished = OnTweenFinished;
			// Blocks the camera that raised the current event, or else the camera for the panel's
			// layer.
			UICamera blockCamera = UICamera.current != null ? UICamera.current : _cachCamera;
			// A mask that is already zero, as after a second Show, is not cached, so the earlier
			// real mask is kept for restoring.
			if (blockCamera.eventReceiverMask != 0) {
				_cachEventMask = blockCamera.eventReceiverMask;
				_blockedCamera = blockCamera;
			}
			blockCamera.eventReceiverMask = 0;
		}

		public void Hide() {
			Hide(0f);
		}
		private void Hide(Single delay) {
			enabled = true;
			_tweenAlpha = TweenAlpha.Begin(m_loadingPanel.gameObject, m_fadeDuration, 0);
			_tweenAlpha.delay = delay;
			_tweenAlpha.onFinished = OnTweenFinished;
		}

		/// <summary>
		/// Either fade ends the loading state, but input is given back only after a fade-out.
		/// </summary>
		private void OnTweenFinished(UITweener tweener) {
			enabled = false;
			TweenAlpha tweenAlpha = tweener as TweenAlpha;
			if (Mathf.Approximately(tweenAlpha.to, 1)) { // Is fade in
				if (me_onFinishFadeIn != null) {
					me_onFinishFadeIn();
				}
			}
			else if (Mathf.Approximately(tweenAlpha.to, 0)) { // Is fade out
				if (_cachEventMask != 0) {
					_blockedCamera.eventReceiverMask = _cachEventMask;
				}
				if (me_onFinishFadeOut != null) {
					me_onFinishFadeOut();
				}
			}
		}
	}
}

/*
 * Base class for NGUI popups. PopupManager calls Initialize once to hide and shrink the popup.
 * Show fades its parent panel in and scales the popup to full size, and Hide reverses both and
 * reports back through the hide callback. While a popup is shown the UI camera sends events only
 * to the HUDPopup layer, and Hide restores the saved mask. Subclasses hook in through
 * OnInitialize, Setting and the tween-finish methods.
 */
using UnityEngine;
using System;

namespace Fenrivel.HUD
{
	/// <summary>
	/// Provide a little bit more layer scond for the popup when more than 1 is active
	/// </summary>
	public class Popup : MonoBehaviour 
	{
		public bool m_show { get; private set; }
		public float m_tweenDuration = 0.25f;
		public AnimationCurve m_scaleCurve;
		protected UIPanel pm_uiParentPanel;
		protected Transform pm_cachTransform;
		private int _cachLayer;
		private UICamera _uiCamera;
		protected UICamera pm_uiCamera { get { return this._uiCamera; } }

		private int _hudPopupLayer;
		protected int pm_hudPopupLayer { get { return this._hudPopupLayer; } }

		private bool _isInitialize;
		private bool _isTweening; 
		public bool m_isTweening { get { return _isTweening; } }

		private System.Action<Popup> _onHidePopup;
		protected PopupManager pm_popUpManager;

		public virtual bool m_dontShowOtherUntilHideThis { get { return false; } }

		// Initialize get call, when Awake
		public void Initialize (PopupManager popupManager, Action<Popup> onHidePopup)
		{
			// Runs only once; later calls leave the first manager and callback in place.
			if (!this._isInitialize)
			{
				this.pm_popUpManager = popupManager;
				this._onHidePopup = onHidePopup;

				this._isInitialize = true;
				// Bit mask for the HUDPopup layer, later swapped in as the camera's event mask.
				this._hudPopupLayer = 1 << LayerMask.NameToLayer ("HUDPopup");

				this.pm_uiParentPanel = NGUITools.FindInParents<UIPanel>(this.gameObject);
				this.pm_uiParentPanel.alpha = 0.0f;

				this.pm_cachTransform = this.transform;
				this.pm_cachTransform.localScale = Vector3.zero;

				this.gameObject.SetActive(false);

				UnityEngine.Camera cam = NGUITools.FindCameraForLayer(this.gameObject.layer);
				this._uiCamera = cam.GetComponent(typeof(UICamera)) as UICamera;


				// initialize false first
				this.m_show = false;
				this._isTweening = false;

				this.OnInitialize();
			}
		}

		protected virtual void OnInitialize() {}

		protected virtual void Start() {}

		protected virtual void OnTweenAlphaPopupFinish(UITweener tweener)
		{}

		/// <summary>
		/// When showing, the scale snaps to the tween's target; when hiding, the object is
		/// deactivated only after the shrink finishes.
		/// </summary>
		protected virtual void OnTweenScalePopupFinish(UITweener tweener)
		{
			this._isTweening = false;

			// if show, force to be 1
			if (this.m_show)
			{
				TweenScale twnScale = tweener as TweenScale;
				twnScale.scale = twnScale.to;
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// A zero or negative duration finishes at once: the finish handler runs synchronously and
		/// no callback is left on the tweener.
		/// </summary>
		protected void BeginTweenScale(float duration, Vector3 target)
		{
			this._isTweening = true;

			TweenScale scale = TweenScale.Begin(this.gameObject, duration, target);
			if (duration <= 0.0f)
			{
				scale.onFinished = null;
				this.OnTweenScalePopupFinish(scale);
			}
			else
			{
				scale.animationCurve = this.m_scaleCurve;
				scale.onFinished = this.OnTweenScalePopupFinish;
			}
		}

		protected void BeginTweenAlphaParentPanel(float duration, float alphaTarget)
		{
			TweenAlpha alpha = TweenAlpha.Begin(this.pm_uiParentPanel.gameObject, duration, alphaTarget);

			if (duration <= 0.0f)
			{
				this.OnTweenAlphaPopupFinish(alpha);
			}
			else
			{
				alpha.onFinished = this.OnTweenAlphaPopupFinish;
			}
		}

		// Setting every time before show
		public virtual void Setting(params object[] setting)
		{}

		public virtual void Show()
		{
			if (!this.m_show)
			{
				this.gameObject.SetActive(true);

				this.m_show = true;

				this.BeginTweenAlphaParentPanel(this.m_tweenDuration, 1.0f);
				this.BeginTweenScale(this.m_tweenDuration, Vector3.one);

				// HACK
				this._cachLayer = (int)this._uiCamera.eventReceiverMask;
				// The mask is saved only when the popup opens, because Show does nothing while
				// already shown, so Hide restores the mask from before the popup appeared.
				this._uiCamera.eventReceiverMask = (LayerMask)this.pm_hudPopupLayer;
			}
		}

		public void Hide()
		{
			this.Hide(false);
		}

		public virtual void Hide(bool isScaleToZeroImmediately)
		{
			if (this.m_show)
			{
				this.m_show = false;

				if (isScaleToZeroImmediately)
				{
					this.BeginTweenScale(0.0f, Vector3.zero);
				}
				else
				{
					this.BeginTweenScale(this.m_tweenDuration, Vector3.zero);
				}

				// The fade-out takes a third of the tween time, about 0.083 s for the default 0.25
				// s.
				this.BeginTweenAlphaParentPanel(this.m_tweenDuration * 0.333f, 0.0f);

				// This callback lets PopupManager clear its current popup and show a queued one.
				if (this._onHidePopup != null)
				{
					this._onHidePopup(this);
				}
				
				this._uiCamera.eventReceiverMask = (LayerMask)this._cachLayer;
			}
		}
	}
}

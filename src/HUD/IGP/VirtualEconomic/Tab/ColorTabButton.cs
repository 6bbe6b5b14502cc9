/*
 * A sliding color tab. Each button remembers its start position and tweens along x to one of three
 * targets, chosen from its enable and active flags, and it drives a companion buy/use button.
 * Setting m_active or m_enable restarts the position tween from wherever the tab is now, so a
 * change in mid-slide turns around smoothly. Awake must run before any of these property setters,
 * because it caches the transform, collider and start position and creates the tween the setters
 * reuse. Clicks are passed on as me_onClick(this) to a listener such as ColorTabManager.
 */
using Fenrivel.Customization;
using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic.Tab {
	public class ColorTabButton : MonoBehaviour {
		public EColorMask m_colorMask;
		public UISprite m_colorTexture;
		public ColorBuyUseButton m_buyUseButton;

		/// <summary>
		/// Reads true only while the tab is also enabled, so a disabled tab never reports active
		/// even if _active is still set.
		/// </summary>
		public bool m_active {
			get {
				return _active && _enable;
			}
			set {
				if (_active != value) {
					_active = value;
					// Starting from the current local position instead of the old target keeps the
					// motion continuous when the previous tween has not finished.
					_tweenPosition.from = _cachTransform.localPosition;	
					_tweenPosition.to = GetTweenTarget();
					_tweenPosition.Reset();
					_tweenPosition.Play( true );
				}
			}
		}
		public bool m_enable {
			get {
				return _enable;
			}
			set {
				if (_enable != value) {
					_enable = value;
					// The collider follows the flag, so a disabled tab stops receiving clicks.
					_cachCollider.enabled = value;
					_tweenPosition.from = _cachTransform.localPosition;
					_tweenPosition.to = GetTweenTarget();
					_tweenPosition.Reset();
					_tweenPosition.Play( true );
					// Disabling also hides the buy/use button and clears the cached flag, so a
					// later request to show it is not skipped by the equality check in
					// m_showBuyUseButton.
					if (!value) {
						m_buyUseButton.m_show = false;
						_showBuyUseButton = false;
					}
				}
			}
		}
		public bool m_lock {
			get {
				return _lock;
			}
			set {
				// Locked maps to the buy face and unlocked to the use face; Awake applies the same
				// mapping to the initial value.
				if (_lock != value) {
					if (value) {
						m_buyUseButton.SwitchToBuyButton();
					}
					else {
						m_buyUseButton.SwitchToUseButton();
					}
					_lock = value;
				}
			}
		}
		public bool m_showBuyUseButton {
			get {
				return _showBuyUseButton;
			}
			set {
				if (_showBuyUseButton != value) {
					m_buyUseButton.m_show = value;
					_showBuyUseButton = value;
				}
			}
		}
		/// <summary>
		/// The setter adds the handler to the button's delegate with += instead of replacing it.
		/// </summary>
		public Action me_OnBuyUseButtonClick {
			get{
				return m_buyUseButton.me_onClick;
			}
			set {
				m_buyUseButton.me_onClick += value;
			}
		}
		public Color m_color {
			get {
				return m_colorTexture.color;
			}
			set {
				m_colorTexture.color = value;
			}
		}
		public float m_moveDuration = 0.5f;
		public float m_offsetTargetWhenActive;
		public float m_offsetTargetWhenCompletelyHide;
		[SerializeField]
		private Boolean _active;
		[SerializeField]
		private Boolean _enable;
		private Boolean _lock;
		private Boolean _showBuyUseButton;
		public Action<ColorTabButton> me_onClick;

		private float _currentOffset;
		private TweenPosition _tweenPosition;

		private Boolean _disable;
		private Vector3 _startPos;
		private Transform _cachTransform;
		private Collider _cachCollider;

		private void OnClick() {
			if (me_onClick != null) {
				me_onClick(this);
			}
		}

		/// <summary>
		/// Example: with start x 100 and m_offsetTargetWhenActive 20, an enabled active tab goes to
		/// x 120 and an enabled inactive one back to 100. A disabled tab goes to 100 plus
		/// m_offsetTargetWhenCompletelyHide, whatever _active is.
		/// </summary>
		private Vector3 GetTweenTarget() {
			if (_enable) {
				if (_active) {
					return _startPos + new Vector3(m_offsetTargetWhenActive, 0f, 0f);
				}
				else {
					return _startPos;
				}
			}
			else {
				return _startPos + new Vector3(m_offsetTargetWhenCompletelyHide, 0f, 0f);
			}
		}

		private void Awake() {
			_cachTransform = transform;
			_cachCollider = collider;
			_startPos = _cachTransform.localPosition;

			// The start position is captured first, so every target is measured from the scene
			// layout position. The tween is created, left disabled, then played forward once
			// toward the target for the serialized flags.
			_tweenPosition = TweenPosition.Begin(gameObject, m_moveDuration, GetTweenTarget());
			_tweenPosition.style = UITweener.Style.Once;
			_tweenPosition.method = UITweener.Method.EaseInOut;
			_tweenPosition.enabled = false;
			_cachCollider.enabled = _enable;

			_tweenPosition.Play( true );
			if (_lock) {
				m_buyUseButton.SwitchToBuyButton();
			}
			else {
				m_buyUseButton.SwitchToUseButton();
			}
		}
	}
}

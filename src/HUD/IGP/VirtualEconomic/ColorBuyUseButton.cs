/*
 * A button that slides along x to show or hide and swaps between a buy look and a use look. Awake
 * builds a position tween toward a shifted x. The m_show setter plays that tween forward or back.
 * OnClick forwards to me_onClick only while the button is shown.
 */
using System;

using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	[RequireComponent(typeof(UIImageButton))]
	public class ColorBuyUseButton : MonoBehaviour
	{
		[HideInInspector]
		public UIImageButton m_uiImageButton;

		[HideInInspector]
		public string m_buyButtonSprite;

		[HideInInspector]
		public string m_buyButtonHitSprite;

		[HideInInspector]
		public string m_useButtonSprite;

		[HideInInspector]
		public string m_useButtonHitSprite;

		public Action me_onClick;

		private bool _show;

		private TweenPosition _tweenPosition;

		public float m_offsetWhenShow = -70f;

		public float m_moveDuration = 0.1f;

		public bool m_show
		{
			get { return _show; }
			set
			{
				// The tween plays only on a real change, so setting the same value again starts
				// nothing; forward moves by the offset and reverse moves back.
				if (_show != value)
				{
					if (_tweenPosition != null)
					{
						_tweenPosition.Play(value);
					}
					_show = value;
				}
			}
		}

		private void Awake()
		{
			if (m_uiImageButton == null)
			{
				m_uiImageButton = GetComponent(typeof(UIImageButton)) as UIImageButton;
			}

			Transform cachedTransform = transform;
			// The tween target is the start position shifted on x: a local x of 200 with an offset
			// of -70 gives 130.
			_tweenPosition = TweenPosition.Begin(gameObject, m_moveDuration,
				cachedTransform.localPosition + new Vector3(m_offsetWhenShow, 0f, 0f));
			// The tween stays disabled until Play is called; an m_show set before Awake found no
			// tween, so the check below applies it.
			_tweenPosition.enabled = false;
			_tweenPosition.style = UITweener.Style.Once;
			_tweenPosition.method = UITweener.Method.EaseInOut;

			if (m_show)
			{
				_tweenPosition.Play(true);
			}
		}

		public void SwitchToBuyButton()
		{
			// Hover and disabled reuse the normal sprite, and writing target.spriteName shows the
			// new sprite now.
			m_uiImageButton.normalSprite = m_buyButtonSprite;
			m_uiImageButton.pressedSprite = m_buyButtonHitSprite;
			m_uiImageButton.hoverSprite = m_buyButtonSprite;
			m_uiImageButton.disabledSprite = m_buyButtonSprite;
			m_uiImageButton.target.spriteName = m_buyButtonSprite;
		}

		public void SwitchToUseButton()
		{
			m_uiImageButton.normalSprite = m_useButtonSprite;
			m_uiImageButton.pressedSprite = m_useButtonHitSprite;
			m_uiImageButton.hoverSprite = m_useButtonSprite;
			m_uiImageButton.disabledSprite = m_useButtonSprite;
			m_uiImageButton.target.spriteName = m_useButtonSprite;
		}

		/// <summary>
		/// OnClick is private, so it is reached as a message sent to this GameObject; while hidden,
		/// clicks are dropped.
		/// </summary>
		private void OnClick()
		{
			if (me_onClick != null && _show)
			{
				me_onClick();
			}
		}
	}
}

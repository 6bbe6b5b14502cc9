/*
 * A tab button that shows m_activeSprite or m_inactiveSprite on its UISprite according to m_active
 * and reports NGUI clicks through me_onTabClick. Awake is public so a manager can run it before
 * Unity does; the _isInitialize guard makes any later call do nothing.
 */
using System;

using UnityEngine;

namespace Fenrivel.HUD
{
	public class UITabButton : MonoBehaviour 
	{
		[SerializeField]
		[HideInInspector]
		protected Transform pm_cachTransform;

		public UISprite m_UISprite;
		
		[HideInInspector]
		public string m_activeSprite;
		[HideInInspector]
		public string m_inactiveSprite;

		private bool _isInitialize = false;
		[SerializeField]
		[HideInInspector]
		private bool _active = false;
		public bool m_active
		{
			get { return _active; }
			set
			{
				// Assigning the value it already has does nothing, so the sprite swap and
				// OnChangeActive only run on a real change.
				if(_active != value)
				{
					_active = value;
					PrivateOnChangeActive(value);
				}
			}
		}

		public Action<UITabButton> me_onTabClick;

		protected virtual void OnChangeActive(bool active)
		{
		}

		private void PrivateOnChangeActive(bool active)
		{
			if(m_UISprite != null)
			{
				if(active)
				{
					m_UISprite.spriteName = m_activeSprite;
				}
				else
				{
					m_UISprite.spriteName = m_inactiveSprite;
				}
			}

			OnChangeActive(active);
		}

		protected virtual void OnAwake()
		{
		}

		public void Awake()
		{
			if(!_isInitialize)
			{
				_isInitialize = true;

				if(m_UISprite == null)
				{
					m_UISprite = GetComponent(typeof(UISprite)) as UISprite;
				}

				// The start sprite is written directly, not through m_active, so OnChangeActive is
				// not called for the serialized state.
				if(_active)
				{
					m_UISprite.spriteName = m_activeSprite;
				}
				else
				{
					m_UISprite.spriteName = m_inactiveSprite;
				}

				pm_cachTransform = transform;
				OnAwake();
			}
		}

		// NGUI callback
		protected virtual void OnClick()
		{
			if(me_onTabClick != null)
				me_onTabClick(this);
		}
	}
}

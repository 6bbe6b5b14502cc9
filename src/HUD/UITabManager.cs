/*
 * Gathers every UITabButton below this object, inactive ones included, and keeps one of them
 * selected. Awake wires each button's click to OnTabSelect; the first button already marked active
 * becomes the selection and all others are switched off, with the first button chosen when none is
 * active. Clicking a different tab turns every button off, turns the chosen one on, then raises
 * me_onTabChange and OnTabChange.
 */
using System;

using UnityEngine;

namespace Fenrivel.HUD
{
	public class UITabManager : MonoBehaviour 
	{
		public Action<UITabButton> me_onTabChange;
		private UITabButton _currentSelectTab;
		public UITabButton m_currentSelectTab
		{
			get {return _currentSelectTab; }
		}

		protected UITabButton[] pm_uiTabButtons;

		protected virtual void Awake()
		{
			Component[] UITabButtons = GetComponentsInChildren(typeof(UITabButton), true);
			pm_uiTabButtons = new UITabButton[UITabButtons.Length];

			for(int i=0; i<pm_uiTabButtons.Length; i++)
			{
				pm_uiTabButtons[i] = UITabButtons[i] as UITabButton;
				pm_uiTabButtons[i].me_onTabClick += OnTabSelect;
				// Runs the button's one-time setup now so its m_UISprite is found before m_active
				// is changed just below.
				pm_uiTabButtons[i].Awake();
				if(_currentSelectTab == null && pm_uiTabButtons[i].m_active)
				{
					_currentSelectTab = pm_uiTabButtons[i];
				}
				else
				{
					pm_uiTabButtons[i].m_active = false;
				}
			}

			if(_currentSelectTab == null)
			{
				_currentSelectTab = pm_uiTabButtons[0];
				_currentSelectTab.m_active = true;
			}
		}
		// Display the correct sprite by change the view.
		private void InternalOnTabChange()
		{
			for(int i=0; i<pm_uiTabButtons.Length; i++)
			{
				pm_uiTabButtons[i].m_active = false;
			}
			_currentSelectTab.m_active = true;
			if(me_onTabChange != null)
			{
				me_onTabChange(_currentSelectTab);
			}
			OnTabChange();
		}
		
		// If needed, override this method to add more functionality. (e.g Slide to show contents...)
		protected virtual void OnTabChange()
		{
		}

		private void OnTabSelect(UITabButton selectTab)
		{
			// Clicking the tab that is already selected raises no change.
			if(_currentSelectTab != selectTab)
			{
				_currentSelectTab = selectTab;
				InternalOnTabChange();
			}
		}
	}
}

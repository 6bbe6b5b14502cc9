using UnityEngine;
using System.Collections.Generic;
using System;

namespace Fenrivel.HUD
{
	/// <summary>
	/// Holds one popup per concrete type; a second popup of the same type would make Add throw.
	/// </summary>
	public class PopupManager : MonoBehaviour 
	{
		public Popup[] m_popups;
		public bool m_dontShowOtherPopupUntilHideThis;

		public System.Type m_currentShowPopupType { get { return this._currentPopupType; } }
		public System.Type m_previousShowPopupType { get { return this._previousPopupType; } }

		private Dictionary<System.Type, Popup> _popupDict;
		private System.Type _currentPopupType;
		private System.Type _previousPopupType;
		private bool _isInitialize;

		// relates to flags the flags use by other popup
		private System.Type _showLaterPopupType;

		void Awake()
		{
			this.Initialize();
		}

		public void Initialize()
		{
			if (!this._isInitialize)
			{
				this.gameObject.tag = "PopupManager";
				this._currentPopupType = null;

				this._isInitialize = true;
				this._popupDict = new Dictionary<Type, Popup>();

				for (int i = 0; i < this.m_popups.Length; i++) 
				{
					m_popups[i].Initialize(this, OnPopupHide);
					this._popupDict.Add(this.m_popups[i].GetType(), this.m_popups[i]);
				}
			}
		}

		public bool IsShow(System.Type popupType)
		{
			Popup popup;

			if (this._popupDict.TryGetValue(popupType, out popup))
			{
				return popup.m_show;
			}

			return false;
		}

		public bool IsShowAnyPopup()
		{
			return this._currentPopupType != null;
		}

		public bool HavePopupType(System.Type type)
		{
			return this._popupDict.ContainsKey(type);
		}

		public void AddPopup(Popup popup)
		{
			System.Type type = popup.GetType();
			if (!this._popupDict.ContainsKey(type))
			{
				popup.Initialize(this, OnPopupHide);
				this._popupDict.Add(type, popup);
			}
		}

		// return current pop up in case you want to show it latter by using mechanism in popup manager
		public Popup ShowPopup(Type popupType, params object[] setting)
		{
			Popup popup = null;
			if (this._popupDict.TryGetValue(popupType, out popup))
			{
				// check first old popup have anything does not allow new popup to show
				Popup oldPopup;
				// A popup that blocks others makes the new one wait in a single slot. A later
				// request replaces the waiting one, and Setting is still applied straight away.
				if (this._currentPopupType == null ||
				    !this._popupDict.TryGetValue(this._currentPopupType, out oldPopup) || 
				    !oldPopup.m_dontShowOtherUntilHideThis)
				{
					// even same type we still want to hide the old and show the new
					this.HideLastPopup(true);
					
					this._currentPopupType = popupType;
					popup.Show();
				}
				else
				{
					// Update previous state show now, but delay show in
					this._showLaterPopupType = popupType;
				}

				popup.Setting(setting);
			}

			return popup;
		}

		public void HideLastPopup()
		{
			this.HideLastPopup(false);
		}

		public void HideLastPopup(bool scaleDownImmediately)
		{
			if (this._currentPopupType != null)
			{
				this._popupDict[this._currentPopupType].Hide(scaleDownImmediately);
			}
			else if (this._previousPopupType != null &&
			         scaleDownImmediately &&
			         this._popupDict[this._previousPopupType].m_isTweening)
			{
				this._popupDict[this._previousPopupType].Hide(scaleDownImmediately);
			}
		}

		private void OnPopupHide(Popup popup)
		{
			// here it called, we might found problem that when you close popup manually
			// not from click from another event, it won't show anything, we need to find 
			// a way to call check again, if is still running, if not popup the next one,
			// in case two popup line up
			if (this._currentPopupType == popup.GetType())
			{
				this._previousPopupType = this._currentPopupType;
				this._currentPopupType = null;

				// Show not show popup
				Popup nextPopup;
				// Only a blocking popup releases the waiting one when it hides; otherwise the
				// waiting request is dropped.
				if (popup.m_dontShowOtherUntilHideThis &&
				    this._showLaterPopupType != null &&
				    this._popupDict.TryGetValue(this._showLaterPopupType, out nextPopup))
				{
					this._currentPopupType = this._showLaterPopupType;
					this._showLaterPopupType = null;

					nextPopup.Show();
				}
			}
		}
	}
}

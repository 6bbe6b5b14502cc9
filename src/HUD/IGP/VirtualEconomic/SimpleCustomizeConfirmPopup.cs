/*
 * A confirmation popup whose action button runs a caller-supplied action. Both buttons hide the
 * popup through OnClick, which is registered once in OnInitialize. Set swaps in the new action and
 * fills in the three labels, so clicking the action button both runs the action and closes the
 * popup.
 */
using System;
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
	public class SimpleCustomizeConfirmPopup : Popup 
	{
		[SerializeField]private ButtonCallBack _actionButtonCallback;
		[SerializeField]private ButtonCallBack _cancleButtonCallback;
        
		[SerializeField]private UILabel _bodyMessage;
		[SerializeField]private UILabel _headerMessage;
        [SerializeField]private UILabel _actionButtonLabel;
        
        private Action _buttonAction;

		
        //Initialise
		protected override void OnInitialize()
		{
			base.OnInitialize();
			_actionButtonCallback.m_OnClick += OnClick;	
			_cancleButtonCallback.m_OnClick += OnClick;		
        }
        
        public void Set(Action buttonAction ,  string actionButtonMessage ,string bodyMessage , string headerMessage)
        {
            // Removing a null delegate does nothing, so the first call needs no check.
            _actionButtonCallback.m_OnClick -= _buttonAction;
            _buttonAction = buttonAction;
            // Any earlier action is removed first; this one is removed once the hide tween ends.
            _actionButtonCallback.m_OnClick += _buttonAction;
            _actionButtonLabel.text = actionButtonMessage;
            _bodyMessage.text = bodyMessage;
            _headerMessage.text = headerMessage;
        }
        
        protected override void OnTweenScalePopupFinish(UITweener tweener)
        {
            base.OnTweenScalePopupFinish(tweener);
            // This runs after both show and hide tweens, but only the end of a hide detaches the
            // action. A popup shown again needs another Set before its action button does more
            // than close it.
            if(!m_show)
            {
                _actionButtonCallback.m_OnClick -= _buttonAction;
            }
        }

        //Hide
		protected void OnClick()
		{	
            Hide();
		}
	}
}

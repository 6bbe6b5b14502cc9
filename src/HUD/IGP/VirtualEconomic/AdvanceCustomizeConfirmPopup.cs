/*
 * Confirmation popup with two action buttons and a cancel button, each of which hides the popup
 * through OnClickButton, subscribed once in OnInitialize. Set fills the texts and attaches the two
 * actions for the next showing. OnTweenScalePopupFinish detaches them once the hide tween ends, so
 * actions set for one showing do not carry over to the next.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    public class AdvanceCustomizeConfirmPopup : Popup 
    {
	    [SerializeField]private ButtonCallBack _action1ButtonCallback;
	    [SerializeField]private ButtonCallBack _action2ButtonCallback;
	    [SerializeField]private ButtonCallBack _cancleButtonCallback;
	    [SerializeField]private UILabel _bodyMessage;
	    [SerializeField]private UILabel _headerMessage;
	    [SerializeField]private UILabel _firstActionButtonLabel;
	    [SerializeField]private UILabel _secondActionButtonLabel;
	    private System.Action _buttonAction1;
	    private System.Action _buttonAction2;
	    
	    protected override void OnInitialize()
	    {
		    base.OnInitialize();
		    
		    _cancleButtonCallback.m_OnClick += OnClickButton;
		    _action1ButtonCallback.m_OnClick += OnClickButton;
		    _action2ButtonCallback.m_OnClick += OnClickButton;
	    }
	    
	    public void Set(System.Action buttonAction1,
			    System.Action buttonAction2, 
			    string firstActionButtonMessage,
			    string secondActionButtonMessage,
			    string bodyMessage,
			    string headerMessage)
	    {
		    // Removing a null or absent delegate does nothing, so this is harmless on the first
		    // call and drops actions left by a Set that was never followed by a hide.
		    _action1ButtonCallback.m_OnClick -= _buttonAction1;
		    _action2ButtonCallback.m_OnClick -= _buttonAction2;
		    _buttonAction1 = buttonAction1;
		    _buttonAction2 = buttonAction2;
		    
		    // These callbacks are added on top of OnClickButton. Any earlier ones are removed
		    // first; these are removed once the hide tween finishes.
		    _action1ButtonCallback.m_OnClick += _buttonAction1;
		    _action2ButtonCallback.m_OnClick += _buttonAction2;
		    
		    _firstActionButtonLabel.text = firstActionButtonMessage;
		    _secondActionButtonLabel.text =  secondActionButtonMessage;
		    _bodyMessage.text = bodyMessage;
		    _headerMessage.text = headerMessage;
	    }
	    
	    protected override void OnTweenScalePopupFinish(UITweener tweener)
	    {
		    base.OnTweenScalePopupFinish(tweener);
		    
		    // m_show being false means the tween that just finished was the hide.
		    if(m_show == false)
		    {
		    	_action1ButtonCallback.m_OnClick -= _buttonAction1;
		    	_action2ButtonCallback.m_OnClick -= _buttonAction2;
		    	_buttonAction1 = null;
		    	_buttonAction2 = null;
		    }
	    }
	    
	    private void OnClickButton( )
	    {
		    Hide();
	    }
    }
}

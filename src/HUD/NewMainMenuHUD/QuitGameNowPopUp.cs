/*
 * A yes/no confirmation popup: OnInitialize wires both buttons, yes quits the application and no
 * hides the popup.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class QuitGameNowPopUp : Popup 
	{
	    #region Variable
	    [SerializeField]
	    private ButtonCallBack      m_noButtonCallback;
	    [SerializeField]
	    private ButtonCallBack      m_yesButtonCallback;
	    #endregion


	    #region Override Method
	    protected override void OnInitialize()
	    {
	        m_noButtonCallback.m_OnClick += OnNoButtonPress;
	        m_yesButtonCallback.m_OnClick += OnYesButtonPress;
	    }
	    #endregion

	    #region Button CallBack
	    private void OnYesButtonPress()
	    {
	        // Application.Quit has no effect when running inside the Unity editor.
	        Application.Quit();
	    }
	    private void OnNoButtonPress()
	    {
	        Hide();
	    }
	    #endregion
	}
}

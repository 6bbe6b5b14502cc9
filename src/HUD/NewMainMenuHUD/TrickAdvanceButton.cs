/*
 * Keeps a UICheckbox on the same object in sync with the advanced trick mode setting. Start and
 * every enable copy the setting into the checkbox, and a click copies the checkbox state back and
 * saves the setting to local storage. Without a UICheckbox, none of these steps does anything.
 */
using UnityEngine;
using Fenrivel.Setting;
using Fenrivel.Factory;
namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class TrickAdvanceButton : MonoBehaviour 
	{
		private void Start () 
		{
	        OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();
	        UICheckbox checkBox = gameObject.GetComponent(typeof(UICheckbox)) as UICheckbox;
	        if (checkBox != null)
	        {
	            checkBox.isChecked = otherSetting.m_advanceTrickMode;
	        }
		}
	    /// <summary>
	    /// Reading the setting again on every enable picks up any change made while the object was
	    /// inactive.
	    /// </summary>
	    private void OnEnable()
	    {
	        OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();
	        UICheckbox checkBox = gameObject.GetComponent(typeof(UICheckbox)) as UICheckbox;
	        if (checkBox != null)
	        {
	            checkBox.isChecked = otherSetting.m_advanceTrickMode;
	        }
	    }

	    /// <summary>
	    /// The saved value is whatever state the checkbox holds when this click handler runs.
	    /// </summary>
	    private void OnClick()
	    {
	        OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();
	        UICheckbox checkBox = gameObject.GetComponent(typeof(UICheckbox)) as UICheckbox;
	        if (checkBox != null)
	        {
	            otherSetting.m_advanceTrickMode = checkBox.isChecked;
	            otherSetting.SaveSettingToLocalStorage();
	        }
	    }
	}
}

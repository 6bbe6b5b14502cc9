/*
 * Sends a Facebook app request inviting friends filtered to app_non_users, run through an OnClick
 * message that nothing in this file calls directly.
 */
using Fenrivel.Facebook;
using Fenrivel.Factory;
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class NewMainMenuAddFriendButton : MonoBehaviour
	{
		void OnClick()
		{
			FacebookManager facebookManager = ApplicationFactory.GetFacebookManager();
			string to = "[\"app_non_users\"]";
			facebookManager.AppRequest("Invite you to play Xcited Mountain Bike", null, to, null, null, string.Empty, "Invite", null);
		}
	}
}

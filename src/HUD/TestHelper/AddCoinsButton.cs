/*
 * Test helper that, on release, gives the local player profile coins through AddCoins(10000, 50)
 * and 10 hearts. It does nothing when there is no profile.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.TestHelper
{
public class AddCoinsButton : MonoBehaviour 
{
	void OnPress(bool isDown)
	{
		if(!isDown)
		{
			PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			if(playerProfile != null)
			{
				playerProfile.AddCoins(10000,50);
                playerProfile.AddHearts(10);
			}
		}
	}
}
}

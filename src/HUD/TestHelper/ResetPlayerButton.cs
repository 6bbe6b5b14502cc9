/*
 * Test helper that, on release, resets the local player profile and empties the virtual economic
 * manager's list of all virtual goods. Each step is skipped when its object is missing.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.HUD.TestHelper
{
public class ResetPlayerButton : MonoBehaviour 
{
	void OnPress(bool isDown)
	{
		if(!isDown)
		{
			PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
			if(playerProfile != null)
			{
                playerProfile.Reset();
			}
            VirtualEconomicManager virtualEconomic = ApplicationFactory.GetVirtualEconomicManager();
            if(virtualEconomic != null)
            {
                virtualEconomic.m_allVirtualGood.Clear();
            }
		}
	}
}
}

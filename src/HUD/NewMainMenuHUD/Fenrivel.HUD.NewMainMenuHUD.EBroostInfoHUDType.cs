/*
 * Info display kinds numbered from 0; DEFAULT is 0, so it is the initial value.
 */
using Fenrivel.BikePlayer.Profile;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public enum EBroostInfoHUDType
	{
		DEFAULT,
		NOT_USE,
		USE,
		REWARD
	}
}

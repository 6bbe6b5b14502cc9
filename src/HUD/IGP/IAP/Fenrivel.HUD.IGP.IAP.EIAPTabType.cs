/*
 * NONE is set to 0 explicitly, so COIN, POWER, ABILITY and TRICK take 1 to 4.
 */
namespace Fenrivel.HUD.IGP.IAP
{
	public enum EIAPTabType
	{
		NONE = 0,
		COIN,
		POWER,
		ABILITY,
		TRICK
	}
}

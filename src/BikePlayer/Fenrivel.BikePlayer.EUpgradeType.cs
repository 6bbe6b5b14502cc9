/*
 * EUK_INVALID is -1, so the real upgrade kinds run from 0 to 6 and can index a zero-based array.
 */
namespace Fenrivel.BikePlayer
{
	public enum EUpgradeType
	{
		EUK_INVALID = -1,
		EUK_ENERGY,
		EUK_XP,
		EUK_COIN,
		EUK_TIRELESS,
		EUK_TRICK_TIME,
		EUK_SCORE,
		EUK_DAMAGE_REDUCTION
	}
}

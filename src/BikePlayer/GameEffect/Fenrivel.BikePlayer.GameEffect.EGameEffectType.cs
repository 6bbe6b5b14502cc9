/*
 * MAXIMUM comes last with value 8, the number of effect kinds before it, so it can size per-effect
 * arrays.
 */
namespace Fenrivel.BikePlayer.GameEffect
{
	public enum EGameEffectType
	{
		INVINCIBLE,
		COIN_MAGNET,
		MUD,
		FAST_FORWARD,
		PASS_THROUGH,
		COIN_BAG,
		ENERGY,
		FAST_START,
		MAXIMUM
	}
}

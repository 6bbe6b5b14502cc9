/*
 * Content lock kinds numbered 0 to 6 in declaration order; ECLT_LEVEL is the default.
 */
namespace Fenrivel.ContentLock
{
	public enum EContentLockType
	{
		ECLT_LEVEL,
		ECLT_SCORE_LEVEL,
		ECLT_ENERGY_LEVEL,
		ECLT_OUTFIT_COUNT,
		ECLT_TRICK_COUNT,
		ECLT_FRIEND_COUNT,
		ECLT_FOREVER
	}
}

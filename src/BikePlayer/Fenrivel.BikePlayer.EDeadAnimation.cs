/*
 * Death animation kinds numbered from 0; NONE is 0, so an unset field reads as NONE.
 */
namespace Fenrivel.BikePlayer
{
	public enum EDeadAnimation
	{
		NONE,
		DIE_NORMAL,
		KILL_BY_BEAST,
		RUN_OUT_OF_ENERGY
	}
}

/*
 * Three in-air states numbered from 0; NONE is 0, so an unset field reads as NONE.
 */
namespace Fenrivel.BikePlayer.BikeInAir
{
	public enum EBikeInAirState
	{
		NONE,
		JUMP,
		TAKE_OFF
	}
}

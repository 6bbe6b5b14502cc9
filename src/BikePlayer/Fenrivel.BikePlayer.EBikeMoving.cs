/*
 * Three movement states numbered 0 to 2; STOP is 0, so it is the default.
 */
namespace Fenrivel.BikePlayer
{
	public enum EBikeMoving
	{
		STOP,
		MOVING,
		FALL
	}
}

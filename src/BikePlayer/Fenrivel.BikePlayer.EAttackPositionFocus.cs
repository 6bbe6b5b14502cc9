/*
 * Attack focus kinds numbered from 0; NONE is 0, and the list ends with a trailing comma.
 */
namespace Fenrivel.BikePlayer
{
	public enum EAttackPositionFocus
	{
		NONE,
		OBSTACLE,
		TURN,
		TRICK,
	}
}

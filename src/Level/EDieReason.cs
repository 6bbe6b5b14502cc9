/*
 * Death causes; members count up from FALL_GAP at 1, so JUMP_BRIDGE is 11.
 */
namespace Fenrivel.Level
{
	public enum EDieReason
	{
		OTHER=0,
		FALL_GAP=1,
		JUMP,
		DUCK,
		SIDE,
		TURN,
		TURN_JUNCTION,
		MINI_TURN,
		HILLDOWN_TURN,
		AVOID_DROP_ROCK,
		DYNAMIC,
		JUMP_BRIDGE

	}
}

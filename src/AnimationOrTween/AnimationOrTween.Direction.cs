/*
 * Reverse is -1, so Toggle takes 0 and Forward 1, and the sign of the value gives the direction.
 */
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward
	}
}
